using System.Collections.Generic;
using System.Threading.Tasks;
using SendGrid;
using SendGrid.Helpers.Mail;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Sends email through SendGrid; instance is set in Start, so it is null until this component has
/// started.
/// </summary>
public class SendGridEmailController : MonoBehaviour
{
    private string apiKey =
        "YOUR_SENDGRID_API_KEY";
    private string url = "https://api.sendgrid.com/v3/mail/send";
    private static string mailHost => System.Environment.GetEnvironmentVariable("INSPEC_MAIL_HOST"); // stand-in mail endpoint on this machine (unset: SendGrid's own host)

    private string defaultFromEmail = "support@mailer.example";
    private string defaultFromName = "VALLABEX Team";

    public static SendGridEmailController instance;

    void Start()
    {
        instance = this;
    }


    public async Task SendEmailAsync(string fromEmail,string toEmail)
    {
        var client = new SendGridClient(apiKey, mailHost);

        var from = new EmailAddress(fromEmail, "Example User");

        var to = new EmailAddress(toEmail, "Example Recipient");
        var subject = "Sending with SendGrid is Fun";
        var htmlContent = "<p>This is your HTML content</p>";
        var msg = new SendGridMessage();
        msg.SetSubject(subject);
        msg.SetFrom(from);
        msg.AddTo(to);
        msg.AddContent(MimeType.Html, htmlContent);
        var response = await client.SendEmailAsync(msg);
        Debug.Log("Response status code: " + response.StatusCode);
        
        var body = await response.Body.ReadAsStringAsync();
        Debug.Log("Response body: " + body);
    }

    public async Task ExecuteSend()
    {
        var client = new SendGridClient(apiKey, mailHost);
        var from = new EmailAddress("test@example.com", "Example User");
        var subject = "Sending with SendGrid is Fun";
        
        var to = new EmailAddress("test@example.com", "Example User");
        
        var plainTextContent = "and easy to do anywhere, even with C#";
        var htmlContent = "<strong>and easy to do anywhere, even with C#</strong>";
        var msg = MailHelper.CreateSingleEmail(from, to, subject, plainTextContent, htmlContent);
        var response = await client.SendEmailAsync(msg);
        Debug.Log("Response status code: " + response.StatusCode);
        var body = await response.Body.ReadAsStringAsync();
        Debug.Log("Response body: " + body);
    }

    /// <summary>
    /// async void: the caller cannot await the send or catch its errors.
    /// </summary>
    public async void OnAccountCreated(string email,string firstName)
    {
        var templateId = "YOUR_ACCOUNT_CREATED_TEMPLATE_ID";
        var templateData = new Dictionary<string, string>()
        {
            { "firstName", firstName }
        };
        // Argument order matches SendEmail: recipient first, then the sender address and name.
        await SendEmail(email, defaultFromEmail, defaultFromName, templateId, templateData);

    }
    
    /// <summary>
    /// async void: the caller cannot await the send or catch its errors.
    /// </summary>
    public async void OnAccountReset(string email,string resetLink)
    {
        Debug.Log("Sending account reset "  + email);
        var templateId = "YOUR_ACCOUNT_RESET_TEMPLATE_ID";
        var templateData = new Dictionary<string, string>()
        {
            { "resetLink", resetLink }
        };
        await SendEmail(email, defaultFromEmail, defaultFromName, templateId, templateData);

    }

    /// <summary>
    /// Sends a dynamic-template email; templateData keys must match the template's placeholders.
    /// The status and body are only logged, so a failed send does not throw here.
    /// </summary>
    public async Task SendEmail(string toEmail,string fromEmail,string fromName,string templateId,Dictionary<string,string> templateData)
    {
        var client = new SendGridClient(apiKey, mailHost);
        Debug.Log(fromEmail + " " + fromName);
        var from = new EmailAddress(fromEmail,fromName);

        var to = new EmailAddress(toEmail);
        
        var msg = new SendGridMessage();
        msg.SetFrom(from);
        msg.AddTo(to);
        
        msg.TemplateId = templateId;
        msg.SetTemplateData(templateData);
        
        var response = await client.SendEmailAsync(msg);
        Debug.Log("Response status code: " + response.StatusCode);
        
        var body = await response.Body.ReadAsStringAsync();
        Debug.Log("Response body: " + body);
    }
}
