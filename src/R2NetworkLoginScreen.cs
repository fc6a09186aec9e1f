/*
 * Runs the login screen for the cloud save service, reached through Enter after Awake has hidden
 * it. The email and password fields are filled through a shared text-entry popup, and each entry
 * is trimmed and checked before it is written to its label. Login and Create both call
 * CloudSaveManager.Login and differ only in the boolean flag. While the busy spinner is active,
 * Exit, Login, Create and ResetPassword do nothing. On a successful login the screen saves its
 * preferences, hides itself and opens the cloud UI. The PlayerPrefs keys used here are also
 * written by the backup screen when the password changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class R2NetworkLoginScreen : MonoBehaviour
{
	private UILabel m_usernameLabel;
	private UILabel m_passwordLabel;
	private GameObject m_busyDialog;
	private UILabel m_busyLabel;
	private GameObject m_busySpinner;
	private UICheckbox m_rememberLogin;
	private UICheckbox m_autoLogin;
	private FrontEndTextEntryPopup m_textEntry;

	private void Awake()
	{
		m_usernameLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "EmailEntryLabel");
		m_passwordLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "PasswordEntryLabel");
		m_busyDialog = GameObjectUtils.FindChildGameObject(base.transform, "BusyDialogue");
		m_busyLabel = m_busyDialog.GetComponentInChildren<UILabel>();
		m_busySpinner = GameObjectUtils.FindChildGameObject(m_busyDialog.transform, "Spinner");
		m_rememberLogin = GameObjectUtils.GetChildComponent<UICheckbox>(base.transform, "Remember");
		m_autoLogin = GameObjectUtils.GetChildComponent<UICheckbox>(base.transform, "AutoLogin");
		// Starts unchecked; LoadPrefs overrides it whenever saved preferences exist.
		m_autoLogin.isChecked = false;
		m_textEntry = base.gameObject.GetComponentInChildren<FrontEndTextEntryPopup>();
		GameObjectUtils.SetActiveRecursively(base.gameObject, false);
	}

	public void Enter()
	{
		GameObjectUtils.SetActiveRecursively(base.gameObject, true);
		GameObjectUtils.SetActiveRecursively(m_busyDialog, false);
		LoadPrefs();
	}

	public void Exit()
	{
		if (!m_busySpinner.activeInHierarchy)
		{
			SavePrefs();
			CloudSaveManager.Instance().CloseUI();
		}
	}

	public void Create()
	{
		// Invalid input is ignored silently here; the only feedback is the error text already
		// placed in the fields by the entry callbacks.
		if (!m_busySpinner.activeInHierarchy && IsValidEmail(m_usernameLabel.text) && IsValidPassword(m_passwordLabel.text))
		{
			ShowBusyDialog();
			CloudSaveManager.Instance().Login(m_usernameLabel.text, m_passwordLabel.text, true, LoginComplete);
		}
	}

	public void ResetPassword()
	{
		if (!m_busySpinner.activeInHierarchy)
		{
			if (IsValidEmail(m_usernameLabel.text))
			{
				ShowBusyDialog();
				CloudSaveManager.Instance().ResetPassword(m_usernameLabel.text, ResetComplete);
				return;
			}
			// An invalid address shows the error in the busy label without starting a request or
			// the busy dialog.
			m_busyLabel.text = string.Empty;
			m_busyLabel.pivot = UIWidget.Pivot.Center;
			m_busyLabel.text = Localization.instance.Get("TEXT_Cloud_Invalid_Email");
			m_busyLabel.gameObject.SetActive(true);
			m_busyLabel.enabled = true;
		}
	}

	public void Login()
	{
		if (!m_busySpinner.activeInHierarchy && IsValidEmail(m_usernameLabel.text) && IsValidPassword(m_passwordLabel.text))
		{
			ShowBusyDialog();
			CloudSaveManager.Instance().Login(m_usernameLabel.text, m_passwordLabel.text, false, LoginComplete);
		}
	}

	private void LoginComplete(bool success, string message)
	{
		Dictionary<string, string> paramsDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		paramsDictionary.Add("email", m_usernameLabel.text);
		paramsDictionary.Add("success", success.ToString());
		paramsDictionary.Add("message", message);
		AnalyticsTracker.Instance().LogEvent("r2_network_login", paramsDictionary);
		// If the screen is no longer active when the result arrives, only the analytics event is
		// recorded: no preferences are saved and no UI changes.
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		if (success)
		{
			// Preferences are saved before the screen hides, so the remembered credentials are the
			// ones that just succeeded.
			SavePrefs();
			GameObjectUtils.SetActiveRecursively(base.gameObject, false);
			CloudSaveManager.Instance().OpenUI();
			return;
		}
		m_busySpinner.SetActive(false);
		if (!string.IsNullOrEmpty(message))
		{
			m_busyLabel.text = string.Empty;
			m_busyLabel.pivot = UIWidget.Pivot.Center;
			m_busyLabel.text = message;
			m_busyLabel.gameObject.SetActive(true);
			m_busyLabel.enabled = true;
		}
	}

	private void ResetComplete(bool success, string message)
	{
		Dictionary<string, string> paramsDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		paramsDictionary.Add("email", m_usernameLabel.text);
		paramsDictionary.Add("success", success.ToString());
		// A null message is logged as "None", whereas LoginComplete passes the message through
		// unchanged.
		paramsDictionary.Add("message", (message == null) ? "None" : message);
		AnalyticsTracker.Instance().LogEvent("r2_network_reset_password", paramsDictionary);
		// The spinner is cleared on both outcomes. Success shows a fixed localized confirmation
		// and ignores the returned message.
		m_busySpinner.SetActive(false);
		if (success)
		{
			m_busyLabel.text = string.Empty;
			m_busyLabel.pivot = UIWidget.Pivot.Center;
			m_busyLabel.text = Localization.instance.Get("TEXT_Cloud_Password_Reset");
			m_busyLabel.gameObject.SetActive(true);
			m_busyLabel.enabled = true;
		}
		else if (!string.IsNullOrEmpty(message))
		{
			m_busyLabel.text = string.Empty;
			m_busyLabel.pivot = UIWidget.Pivot.Center;
			m_busyLabel.text = message;
			m_busyLabel.gameObject.SetActive(true);
			m_busyLabel.enabled = true;
		}
	}

	public void EnterEmail()
	{
		if (!m_textEntry.enabled)
		{
			// The shared popup is reconfigured on every use: plain entry for the email here,
			// secure entry for the password below.
			m_textEntry.m_secure = false;
			m_textEntry.Enter(OnEmailEntered);
		}
	}

	private void OnEmailEntered(string email)
	{
		char[] trimChars = new char[3] { '\r', '\n', ' ' };
		email = email.Trim(trimChars);
		if (IsValidEmail(email))
		{
			m_usernameLabel.text = email;
		}
		else
		{
			m_usernameLabel.text = Localization.instance.Get("TEXT_Cloud_Invalid_Email");
		}
	}

	public void EnterPassword()
	{
		if (!m_textEntry.enabled)
		{
			m_textEntry.m_secure = true;
			m_textEntry.Enter(OnPasswordEntered);
		}
	}

	private void OnPasswordEntered(string password)
	{
		char[] trimChars = new char[3] { '\r', '\n', ' ' };
		// Only CR, LF and spaces at the ends are removed; inner spaces stay part of the password.
		password = password.Trim(trimChars);
		if (IsValidPassword(password))
		{
			m_passwordLabel.text = password;
			return;
		}
		// A rejected entry replaces the field with localized error text rather than keeping the
		// previous value.
		m_passwordLabel.text = (m_passwordLabel.text = Localization.instance.Get("TEXT_Cloud_Invalid_Password"));
	}

	private bool IsValidEmail(string email)
	{
		int firstAt = email.IndexOf('@');
		int lastAt = email.LastIndexOf('@');
		int lastDot = email.LastIndexOf('.');
		if (firstAt == -1 || firstAt != lastAt || lastDot == -1 || lastDot < lastAt)
		{
			return false;
		}
		return true;
	}

	private bool IsValidPassword(string password)
	{
		// The only rule is non-empty; there is no length or character requirement.
		if (!string.IsNullOrEmpty(password) && password.Length > 0)
		{
			return true;
		}
		return false;
	}

	private void ShowBusyDialog()
	{
		m_busyLabel.text = string.Empty;
		m_busyLabel.pivot = UIWidget.Pivot.Right;
		m_busyLabel.text = Localization.instance.Get("TEXT_Cloud_Busy");
		GameObjectUtils.SetActiveRecursively(m_busyDialog, true);
	}

	private void LoadPrefs()
	{
		// SavePrefs always writes this key, so its presence means preferences have been saved at
		// least once.
		if (PlayerPrefs.HasKey("R2NetworkAutoLogin"))
		{
			m_autoLogin.isChecked = ((PlayerPrefs.GetInt("R2NetworkAutoLogin") == 0) ? false : true);
			m_rememberLogin.isChecked = ((PlayerPrefs.GetInt("R2NetworkRememberLogin") == 0) ? false : true);
			// With both flags off, the stored email and password are neither read nor shown.
			if (!m_autoLogin.isChecked && !m_rememberLogin.isChecked)
			{
				return;
			}
			string savedEmail = PlayerPrefs.GetString("R2NetworkEmail");
			string savedPassword = PlayerPrefs.GetString("R2NetworkPassword");
			try
			{
				savedPassword = Encoding.UTF8.GetString(Encryption.Instance().DecryptFromString(savedPassword));
			}
			catch (Exception)
			{
				// A password remembered before it was kept encrypted is read as it stands, and is
				// kept encrypted from the next save on.
			}
			// With auto-login alone, the stored credentials are sent without being shown in the
			// fields.
			if (m_rememberLogin.isChecked)
			{
				m_usernameLabel.text = savedEmail;
				m_passwordLabel.text = savedPassword;
			}
			// Logging in here from Enter means the busy spinner is already up by the time the
			// screen first appears.
			if (m_autoLogin.isChecked && IsValidEmail(savedEmail) && IsValidPassword(savedPassword))
			{
				ShowBusyDialog();
				CloudSaveManager.Instance().Login(savedEmail, savedPassword, false, LoginComplete);
			}
		}
	}

	private void SavePrefs()
	{
		PlayerPrefs.SetInt("R2NetworkAutoLogin", m_autoLogin.isChecked ? 1 : 0);
		PlayerPrefs.SetInt("R2NetworkRememberLogin", m_rememberLogin.isChecked ? 1 : 0);
		// When both flags are off, the previously stored email and password keys are left in
		// PlayerPrefs unchanged.
		if (m_autoLogin.isChecked || m_rememberLogin.isChecked)
		{
			PlayerPrefs.SetString("R2NetworkEmail", m_usernameLabel.text);
			// The password is written encrypted; LoadPrefs reverses this with DecryptFromString.
			PlayerPrefs.SetString("R2NetworkPassword", Encryption.Instance().EncryptToString(Encoding.UTF8.GetBytes(m_passwordLabel.text)));
		}
	}
}
