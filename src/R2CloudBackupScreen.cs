/*
 * Runs the cloud backup panel, which hides itself on Awake and is shown by Enter. Backup, restore
 * and password change each open the busy dialog, then hand CloudSaveManager a callback. That
 * callback logs the result to analytics and swaps the busy text for a message. Whether the spinner
 * inside the busy dialog is active serves as the shared in-progress flag: while it is active,
 * Backup, Restore, ChangePassword and Exit are ignored. ShowMessage hides it again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class R2CloudBackupScreen : MonoBehaviour
{
	private string m_newPassword = string.Empty;
	private GameObject m_backupButton;
	private GameObject m_busyDialog;
	private UILabel m_busyLabel;
	private GameObject m_busySpinner;
	private FrontEndTextEntryPopup m_textEntry;

	private void Awake()
	{
		// The references are cached here, before the panel is deactivated below, so later methods
		// use these fields instead of searching again.
		m_backupButton = GameObjectUtils.FindChildGameObject(base.transform, "BackupButton");
		m_busyDialog = GameObjectUtils.FindChildGameObject(base.transform, "BusyDialogue");
		m_busyLabel = m_busyDialog.GetComponentInChildren<UILabel>();
		m_busySpinner = GameObjectUtils.FindChildGameObject(m_busyDialog.transform, "Spinner");
		m_textEntry = base.gameObject.GetComponentInChildren<FrontEndTextEntryPopup>();
		GameObjectUtils.SetActiveRecursively(base.gameObject, false);
	}

	public void Enter()
	{
		GameObjectUtils.SetActiveRecursively(base.gameObject, true);
		GameObjectUtils.SetActiveRecursively(m_busyDialog, false);
		if (!ProfileManager.Instance().ProfileExists(0))
		{
			GameObjectUtils.SetActiveRecursively(m_backupButton, false);
		}
	}

	public void Exit()
	{
		if (!m_busySpinner.activeInHierarchy)
		{
			CloudSaveManager.Instance().CloseUI();
		}
	}

	public void Backup()
	{
		if (!m_busySpinner.activeInHierarchy)
		{
			ShowBusyDialog();
			CloudSaveManager.Instance().BackupToCloud(BackupComplete);
		}
	}

	public void Restore()
	{
		if (!m_busySpinner.activeInHierarchy)
		{
			ShowBusyDialog();
			CloudSaveManager.Instance().RestoreFromCloud(RestoreComplete);
		}
	}

	public void ChangePassword()
	{
		// Also ignored while the shared text popup is already enabled, so a second entry cannot be
		// started on top of the first.
		if (!m_busySpinner.activeInHierarchy && !m_textEntry.enabled)
		{
			m_textEntry.Enter(OnPasswordEntered);
		}
	}

	private void OnPasswordEntered(string password)
	{
		char[] trimChars = new char[3] { '\r', '\n', ' ' };
		password = password.Trim(trimChars);
		// Trimming only strips CR, LF and spaces at the ends, so input such as " \r\n" becomes
		// empty and takes the invalid-password branch.
		if (!string.IsNullOrEmpty(password) && password.Length > 0)
		{
			ShowBusyDialog();
			// Kept so that ChangePasswordComplete can store the new value once the service
			// confirms it.
			m_newPassword = password;
			CloudSaveManager.Instance().ChangePassword(password, ChangePasswordComplete);
		}
		else
		{
			ShowMessage(Localization.instance.Get("TEXT_Cloud_Invalid_Password"));
		}
	}

	private void ChangePasswordComplete(bool success, string message)
	{
		if (success)
		{
			// The stored password is only rewritten when login details are being kept (either flag
			// nonzero). It is encrypted the same way SavePrefs does it, so LoadPrefs can decrypt
			// it.
			if (PlayerPrefs.HasKey("R2NetworkAutoLogin") && (PlayerPrefs.GetInt("R2NetworkAutoLogin") != 0 || PlayerPrefs.GetInt("R2NetworkRememberLogin") != 0))
			{
				PlayerPrefs.SetString("R2NetworkPassword", Encryption.Instance().EncryptToString(Encoding.UTF8.GetBytes(m_newPassword)));
			}
			ShowMessage(Localization.instance.Get("TEXT_Cloud_Password_Changed"));
		}
		else
		{
			ShowMessage(message);
		}
	}

	private void BackupComplete(bool success, string message)
	{
		Dictionary<string, string> paramsDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		paramsDictionary.Add("success", success.ToString());
		paramsDictionary.Add("message", message);
		AnalyticsTracker.Instance().LogEvent("r2_cloud_backup", paramsDictionary);
		// Only a successful backup with no message gets the localized default; a failure shows the
		// returned text as is.
		if (success && string.IsNullOrEmpty(message))
		{
			message = Localization.instance.Get("TEXT_Cloud_Backup_Success");
		}
		ShowMessage(message);
	}

	private void RestoreComplete(bool success, string message)
	{
		Dictionary<string, string> paramsDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		paramsDictionary.Add("success", success.ToString());
		paramsDictionary.Add("message", message);
		AnalyticsTracker.Instance().LogEvent("r2_cloud_restore", paramsDictionary);
		// A successful restore closes the dialog with no message. A failure leaves the dialog up
		// with the error.
		if (success)
		{
			GameObjectUtils.SetActiveRecursively(m_busyDialog, false);
		}
		else
		{
			ShowMessage(message);
		}
	}

	private void ShowBusyDialog()
	{
		m_busyLabel.text = string.Empty;
		m_busyLabel.pivot = UIWidget.Pivot.Right;
		m_busyLabel.text = Localization.instance.Get("TEXT_Cloud_Busy");
		GameObjectUtils.SetActiveRecursively(m_busyDialog, true);
	}

	private void ShowMessage(string message)
	{
		// Hiding the spinner is what lets the actions and Exit run again; the dialog stays open to
		// show the message.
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
}
