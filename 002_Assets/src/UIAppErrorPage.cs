/*
 * Fills the error page's data-store values from the application's current error code, using
 * generic text when no code-specific name or description exists.
 */
using UnityEngine;

public class UIAppErrorPage : MonoBehaviour {
    public UIAppErrorPage()
    {
    }
	// Use this for initialization
	void Start () {
		Init( ClientApplication.instance.errorCode, ClientApplication.instance.errorDescription );
	}
	
	private void Init (AppErrorCode errorCode, string errorDescription)
	{
		TextID textID;
		// The text ID name is built from the enum value plus Name or Desc. When no such ID exists,
		// the generic ID is used instead.
		if( !TextLookup.Lookup( "ErrorCode"+errorCode.ToString()+"Name", out textID ) )
		{
			textID = TextID.ErrorCodeGenericName;
		}
		string text = TextManager.Text( textID );
		UIDataStore.instance.SetValue( "AppError.Error", text );

		if( !TextLookup.Lookup( "ErrorCode"+errorCode.ToString()+"Desc", out textID ) )
		{
			textID = TextID.ErrorCodeGenericDesc;
		}
		text = TextManager.Text( textID );
		UIDataStore.instance.SetValue( "AppError.Description", text );

		// The debug value keeps the raw code and description, untranslated.
		UIDataStore.instance.SetValue( "AppError.Debug", errorCode.ToString() + " " + errorDescription );
	}
}
