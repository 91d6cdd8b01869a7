using System.Collections;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registration panel; a successful sign-up copies the credentials into the main login fields.
/// </summary>
public class EmailSignupPanel : UIPanel {
    [SerializeField] TMP_InputField firstName, lastName, email, password, confirmPassword, mainPageEmail, mainPagePassword;
    public Button registerButton, mainPageLoginButton;
    public TMP_Text statusText;
    public override void Start() {
        base.Start();
        statusText.enabled = false;
        registerButton.onClick.AddListener(OnRegisterClicked);
    }

    public void OnRegisterClicked() {
        statusText.enabled = true;
        statusText.text = "Registering...";
        // A mismatch is checked locally and stops before any network call.
        if (password.text != confirmPassword.text) {
            statusText.text = "Password confirmation does not match";
            return;
        }

        var first = firstName.text;
        var last = lastName.text;
        var e = email.text;
        var pass = password.text;

        // Register returns an error message, or null or empty on success.
        Task<string> registrationResult = InspecRealm.instance.Register(first, last, e, pass);
        StartCoroutine(HandleRegistration(registrationResult));
    }

    IEnumerator HandleRegistration(Task<string> registrationResultTask) {
        // Polls every frame until the task ends; the panel must stay active or the coroutine stops
        // with it.
        yield return new WaitUntil(() => registrationResultTask.IsCompleted);

        // Reading Result on a faulted task throws here, ending the coroutine with the text still
        // showing the last message.
        if (!string.IsNullOrEmpty(registrationResultTask.Result)) {
            statusText.text = registrationResultTask.Result;
            yield break;
        }
        statusText.text = "Registration successful!";
        // Copied from the input fields at completion, so edits made while waiting are carried
        // over.
        mainPageEmail.text = email.text;
        mainPagePassword.text = password.text;
        // Half-second pause so the success message is visible before the panel closes.
        yield return new WaitForSeconds(0.5f);
        ClosePanel();
    }
}
