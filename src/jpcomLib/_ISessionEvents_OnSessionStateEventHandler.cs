/*
 * Declares a COM interop callback delegate that receives a session interface and a state value.
 */
namespace jpcomLib
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// TypeIdentifier lets the runtime treat this embedded type as equivalent to same-identified
	/// types.
	/// </summary>
	[TypeIdentifier("DE7777FC-F806-44A3-A4B8-37B43E82D226", "jpcomLib._ISessionEvents_OnSessionStateEventHandler")]
	public delegate void _ISessionEvents_OnSessionStateEventHandler([In][MarshalAs(UnmanagedType.Interface)] ISession pSess, [In] ESessionState State);
}
