/*
 * Holds an array of section items and adds no behaviour.
 */
using UnityEngine;
using Logging;

public class TutorialSectionSelector : TutorialActionComponent
{
	public TutorialSequenceItem[] sections;
}
