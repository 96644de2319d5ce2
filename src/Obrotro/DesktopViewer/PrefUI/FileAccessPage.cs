/*
 * Shows the file access security option of one CCM session as four choices and writes changes
 * back. LoadSettings reads an integer from CcmSdk into an AccessSettings, checks the matching
 * button and enables the buttons only when that setting is enabled and the policy is editable.
 * Each button's CheckedChanged runs buttonSelected, which copies the checked choice into the same
 * AccessSettings and sets bNeedsSaving when something changes. SaveSettings sends back whatever
 * _SecuritySettings holds, so the expected order is LoadSettings, then user changes, then
 * SaveSettings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Obrotro.Diagnostics.Tracing;
using Obrotro.CCM.ClientLibrary;
using Obrotro.DesktopViewer.Native;

namespace Obrotro.DesktopViewer.PrefUI;

internal partial class FileAccessPage : PreferencesPage
{
    #region Fields
    /// <summary>
    /// State shared by load, handler and save; it converts between the single integer stored
    /// through CcmSdk and its Enabled, Remember, AllowPersist and securitySetting members.
    /// </summary>
    private readonly AccessSettings _SecuritySettings = new AccessSettings();
    /// <summary>
    /// Set when the choice or the Remember flag changed since the last load; SaveSettings skips the
    /// write while it is false.
    /// </summary>
    private bool bNeedsSaving;
    /// <summary>
    /// Guards the Dispose override so components are released once even if Dispose is called again.
    /// </summary>
    private bool _disposed = false;
    private readonly uint _CcmSessionId;
    #endregion

    #region Instance Constructors
    public FileAccessPage(uint ccmSessionId)
    {
        using var perfScope = Log.TraceEntryExit();
        _CcmSessionId = ccmSessionId;
        InitializeComponent();
        bNeedsSaving = false;
    }
    #endregion

    #region Instance Methods
    internal override void LoadSettings()
    {
        using var perfScope = Log.TraceEntryExit();
        int iSetting;
        // The integer comes back through the out parameter; SetAbsoluteValue loads it so the
        // Enabled and securitySetting members read below reflect it.
        CcmSdk.GetSecuritySettings(_CcmSessionId, CCMSecurityOption.FileAccess, out iSetting);
        _SecuritySettings.SetAbsoluteValue(iSetting);
        buttonNoAccess.Enabled = _SecuritySettings.Enabled;
        buttonPrompt.Enabled = _SecuritySettings.Enabled;
        buttonReadOnly.Enabled = _SecuritySettings.Enabled;
        buttonReadWrite.Enabled = _SecuritySettings.Enabled;
        // A value outside these four cases leaves every button as it was.
        switch (_SecuritySettings.securitySetting)
        {
            case AccessSettings.icoSecuritySetting.None:
                buttonNoAccess.Checked = true;
                break;
            case AccessSettings.icoSecuritySetting.Read:
                buttonReadOnly.Checked = true;
                break;
            case AccessSettings.icoSecuritySetting.Read_Write:
                buttonReadWrite.Checked = true;
                break;
            case AccessSettings.icoSecuritySetting.Prompt:
                buttonPrompt.Checked = true;
                break;
        }
        // Runs after the Enabled assignments so a non-editable policy disables the buttons even
        // when the setting itself is enabled.
        if (!InstantiatedSecurityPolicyEditable())
        {
            buttonNoAccess.Enabled = false;
            buttonPrompt.Enabled = false;
            buttonReadOnly.Enabled = false;
            buttonReadWrite.Enabled = false;
        }
        // Checking a button above raises CheckedChanged, which runs buttonSelected and can set
        // bNeedsSaving (and Remember, for Prompt); clearing the flag here keeps a plain load from
        // counting as a change.
        bNeedsSaving = false;
    }

    internal override void SaveSettings()
    {
        using var perfScope = Log.TraceEntryExit();
        // When persisting is allowed and the policy is editable, Remember is forced on and that
        // alone counts as a change, so the value is written even if no button changed.
        if (_SecuritySettings.AllowPersist)
        {
            if (InstantiatedSecurityPolicyEditable() && (!_SecuritySettings.Remember))
            {
                _SecuritySettings.Remember = true;
                bNeedsSaving = true;
            }
        }
        // Nothing is written for a disabled setting, whatever the user selected.
        if (_SecuritySettings.Enabled && bNeedsSaving)
        {
            CcmSdk.SetSecuritySettings(_CcmSessionId, CCMSecurityOption.FileAccess, _SecuritySettings.GetAbsoluteValue());
        }
    }

    internal override void PerformCustomScale()
    {
        Log.TraceInformation("Performing custom scaling: [Scale: {0}, InitialScale: {1}]",
            CustomScale, InitialCustomScale);
        // Fonts grow by the ratio of current to initial scale while pixel sizes use the absolute
        // scale; for CustomScale 1.5 and InitialCustomScale 1.0 the page becomes 1176 by 690, a 3
        // pixel padding floors from 4.5 to 4, and the 11 point heading becomes 16.5 point.
        float fontScale = CustomScale / InitialCustomScale;
        Size = new Size((int)Math.Floor(784.0f * CustomScale), (int)Math.Floor(460.0f * CustomScale));
        flowLayoutPanel_container.Padding = new Padding((int)Math.Floor(3.0f * CustomScale));
        flowLayoutPanel_container.Size = new Size((int)Math.Floor(784.0f * CustomScale), (int)Math.Floor(460.0f * CustomScale));
        flowLayoutPanel_row1.Margin = new Padding((int)Math.Floor(3.0f * CustomScale));
        flowLayoutPanel_row1.Padding = new Padding((int)Math.Floor(16.0f * CustomScale));
        flowLayoutPanel_row2.Margin = new Padding((int)Math.Floor(3.0f * CustomScale));
        flowLayoutPanel_row2.Padding = new Padding((int)Math.Floor(16.0f * CustomScale));
        HeadingLabel.Font = new Font("Segoe UI", 11.0f * fontScale, FontStyle.Regular, GraphicsUnit.Point, 0);
        HeadingLabel.Margin = new Padding((int)Math.Floor(3.0f * CustomScale), 0, (int)Math.Floor(3.0f * CustomScale), 0);
        label_row2col1.Font = new Font("Segoe UI Semibold", 11.0f * fontScale, FontStyle.Regular, GraphicsUnit.Point, 0);
        label_row2col1.Margin = new Padding((int)Math.Floor(3.0f * CustomScale), 0, (int)Math.Floor(3.0f * CustomScale), 0);
        buttonReadWrite.Font = new Font("Segoe UI", 10.0f * fontScale, FontStyle.Regular, GraphicsUnit.Point, 0);
        buttonReadWrite.Margin = new Padding((int)Math.Floor(8.0f * CustomScale), (int)Math.Floor(3.0f * CustomScale), (int)Math.Floor(3.0f * CustomScale), (int)Math.Floor(3.0f * CustomScale));
        buttonReadWrite.PerformCustomScale(CustomScale);
        buttonReadOnly.Font = new Font("Segoe UI", 10.0f * fontScale, FontStyle.Regular, GraphicsUnit.Point, 0);
        buttonReadOnly.Margin = new Padding((int)Math.Floor(8.0f * CustomScale), (int)Math.Floor(3.0f * CustomScale), (int)Math.Floor(3.0f * CustomScale), (int)Math.Floor(3.0f * CustomScale));
        buttonReadOnly.PerformCustomScale(CustomScale);
        buttonNoAccess.Font = new Font("Segoe UI", 10.0f * fontScale, FontStyle.Regular, GraphicsUnit.Point, 0);
        buttonNoAccess.Margin = new Padding((int)Math.Floor(8.0f * CustomScale), (int)Math.Floor(3.0f * CustomScale), (int)Math.Floor(3.0f * CustomScale), (int)Math.Floor(3.0f * CustomScale));
        buttonNoAccess.PerformCustomScale(CustomScale);
        buttonPrompt.Font = new Font("Segoe UI", 10.0f * fontScale, FontStyle.Regular, GraphicsUnit.Point, 0);
        buttonPrompt.Margin = new Padding((int)Math.Floor(8.0f * CustomScale), (int)Math.Floor(3.0f * CustomScale), (int)Math.Floor(3.0f * CustomScale), (int)Math.Floor(3.0f * CustomScale));
        buttonPrompt.PerformCustomScale(CustomScale);
    }

    /// <summary>
    /// Shared CheckedChanged handler of all four buttons; it reads whichever button is checked
    /// rather than the sender, and if none is checked the setting stays as before.
    /// </summary>
    private void buttonSelected(object sender, EventArgs e)
    {
        using var perfScope = Log.TraceEntryExit();
        AccessSettings.icoSecuritySetting oldValue = _SecuritySettings.securitySetting;
        if (buttonPrompt.Checked)
        {
            // Choosing Prompt also turns Remember on, which marks the page for saving even when
            // Prompt was already the stored choice.
            _SecuritySettings.securitySetting = AccessSettings.icoSecuritySetting.Prompt;
            if (!_SecuritySettings.Remember)
            {
                _SecuritySettings.Remember = true;
                bNeedsSaving = true;
            }
        }
        else if (buttonNoAccess.Checked)
        {
            _SecuritySettings.securitySetting = AccessSettings.icoSecuritySetting.None;
        }
        else if (buttonReadOnly.Checked)
        {
            _SecuritySettings.securitySetting = AccessSettings.icoSecuritySetting.Read;
        }
        else if (buttonReadWrite.Checked)
        {
            _SecuritySettings.securitySetting = AccessSettings.icoSecuritySetting.Read_Write;
        }
        // Reselecting the current choice does not mark the page dirty, apart from the Remember
        // change above.
        if (_SecuritySettings.securitySetting != oldValue)
        {
            bNeedsSaving = true;
        }
        // Raised on every call, including those triggered when LoadSettings checks a button.
        OnSettingsChanged(EventArgs.Empty);
    }
    #endregion
}
