/*
 * Opens the device's mail client through a mailto link built from the serialized address, subject
 * and body whenever SendAutoEmail is called.
 */
using UnityEngine;

public class SendEmail : MonoBehaviour
{
	[SerializeField]
	private string email = "files.support@mail.example";
	[SerializeField]
	private string subject = "[auto] FileManagementAsset - lanlaBex";
	[SerializeField]
	private string body = "";

	public void SendAutoEmail()
	{
		Application.OpenURL("mailto:"+email+"?subject="+subject+"&body="+body);
	}
}
