/*
 * Thirty power core identifiers, each with an explicit int running consecutively from 815267841 to
 * 815267870, so stored numbers stay fixed whatever the member order.
 */
using UnityEngine;

namespace WelreLia
{
	public enum PowerCoreID : int
	{
		AC1 = 815267841,
		AC2 = 815267842,
		AC3 = 815267843,
		AC4 = 815267844,
		AC5 = 815267845,
		DC1 = 815267846,
		DC2 = 815267847,
		DC3 = 815267848,
		DC4 = 815267849,
		DC5 = 815267850,
		DC6 = 815267851,
		UC1 = 815267852,
		UC2 = 815267853,
		UC3 = 815267854,
		UC4 = 815267855,
		UC5 = 815267856,
		WC7 = 815267857,
		WC8 = 815267858,
		WC12 = 815267859,
		WC15 = 815267860,
		WC17 = 815267861,
		/// <summary>
		/// AC6 through UC9 continue the numbering after WC17, so numeric order does not follow the
		/// name groups.
		/// </summary>
		AC6 = 815267862,
		AC7 = 815267863,
		AC8 = 815267864,
		DC3_1 = 815267865,
		DC7 = 815267866,
		DC8 = 815267867,
		UC7 = 815267868,
		UC8 = 815267869,
		UC9 = 815267870
	}
}
