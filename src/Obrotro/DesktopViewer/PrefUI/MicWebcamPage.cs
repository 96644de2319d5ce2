/*
 * Lets the user choose how the session may use this computer's microphone and webcam. LoadSettings
 * reads the session's AudioAccess value into an AccessSettings object and checks the matching
 * radio. When the user picks another radio, the page updates that object, marks itself dirty and
 * raises settings-changed. SaveSettings writes the value back only when the page is dirty. The
 * radios can be edited only when an input or webcam manager exists, the setting is enabled and the
 * policy allows editing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Obrotro.CCM.ClientLibrary;
using Obrotro.DesktopViewer.Native;
using Obrotro.RedirectionManager;

namespace Obrotro.DesktopViewer.PrefUI;

/// <summary>
/// The Connections tab: whether the session may use this computer's microphone and webcam. The
/// choice is the session's audio security setting, loaded and saved as FileAccessPage does for
/// files; without an input or webcam manager for the session there is nothing to choose.
/// </summary>
internal class MicWebcamPage : PreferencesPage
{
    private readonly uint _CcmSessionId;
    private readonly bool _HasManagers;
    /// <summary>
    /// Holds the current value; LoadSettings, the radio handler and SaveSettings all read or change
    /// this one instance.
    /// </summary>
    private readonly AccessSettings _SecuritySettings = new AccessSettings();
    private readonly FlowLayoutPanel _Container = new() { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, Padding = new Padding(16) };
    private readonly CtxRadioButton _Use = new() { AutoSize = true, Text = "Use my microphone and webcam" };
    private readonly CtxRadioButton _DontUse = new() { AutoSize = true, Text = "Don't use my microphone and webcam" };
    private readonly CtxRadioButton _Ask = new() { AutoSize = true, Text = "Ask me each time" };
    /// <summary>
    /// Set when the user picks a different choice and cleared by LoadSettings and by a write, so
    /// SaveSettings writes nothing while the page is untouched.
    /// </summary>
    private bool _NeedsSaving;

    public MicWebcamPage(uint ccmSessionId, string sessionName, UsbManager usbManager, InputManager inputManager, WCManager webcamManager)
    {
        _CcmSessionId = ccmSessionId;
        _HasManagers = inputManager != null || webcamManager != null;
        Size = new Size(784, 460);
        _Container.Controls.Add(new Label { AutoSize = true, Text = "When the session wants to use the microphone and webcam of this computer:" });
        foreach (CtxRadioButton button in new[] { _Use, _DontUse, _Ask })
        {
            button.CheckedChanged += ButtonSelected;
            _Container.Controls.Add(button);
        }
        Controls.Add(_Container);
    }

    internal override void LoadSettings()
    {
        CcmSdk.GetSecuritySettings(_CcmSessionId, CCMSecurityOption.AudioAccess, out int setting);
        _SecuritySettings.SetAbsoluteValue(setting);
        _Use.Checked = _SecuritySettings.securitySetting == AccessSettings.icoSecuritySetting.Read_Write;
        _DontUse.Checked = _SecuritySettings.securitySetting == AccessSettings.icoSecuritySetting.None;
        _Ask.Checked = _SecuritySettings.securitySetting == AccessSettings.icoSecuritySetting.Prompt;
        // Checking the radios above raises ButtonSelected, but the choice equals the loaded value,
        // so nothing is marked; clearing _NeedsSaving afterwards keeps the load itself from ever
        // counting as a change.
        bool editable = _HasManagers && _SecuritySettings.Enabled && InstantiatedSecurityPolicyEditable();
        _Use.Enabled = _DontUse.Enabled = _Ask.Enabled = editable;
        _NeedsSaving = false;
    }

    internal override void SaveSettings()
    {
        if (_SecuritySettings.Enabled && _NeedsSaving)
        {
            // Remember is set before the value is encoded, so the written value also carries the
            // AllowPersist flag.
            _SecuritySettings.Remember = _SecuritySettings.AllowPersist;
            CcmSdk.SetSecuritySettings(_CcmSessionId, CCMSecurityOption.AudioAccess, _SecuritySettings.GetAbsoluteValue());
            _NeedsSaving = false;
        }
    }

    /// <summary>Scales the radios as FileAccessPage scales its own, from the same design size.</summary>
    internal override void PerformCustomScale()
    {
        // Example: CustomScale 1.5 with InitialCustomScale 1.25 gives a page of 1176 x 690, a 12
        // pt font (10 × 1.2) and margins of 12, 4, 4, 4 (the floors of 8 × 1.5 and 3 × 1.5).
        float fontScale = CustomScale / InitialCustomScale;
        Size = new Size((int)Math.Floor(784.0f * CustomScale), (int)Math.Floor(460.0f * CustomScale));
        foreach (CtxRadioButton button in new[] { _Use, _DontUse, _Ask })
        {
            button.Font = new Font("Segoe UI", 10.0f * fontScale, FontStyle.Regular, GraphicsUnit.Point, 0);
            button.Margin = new Padding((int)Math.Floor(8.0f * CustomScale), (int)Math.Floor(3.0f * CustomScale), (int)Math.Floor(3.0f * CustomScale), (int)Math.Floor(3.0f * CustomScale));
            button.PerformCustomScale(CustomScale);
        }
    }

    private void ButtonSelected(object sender, EventArgs e)
    {
        // Switching radios raises CheckedChanged twice, once for the radio losing its check; only
        // the newly checked radio goes on.
        if (!((RadioButton)sender).Checked)
        {
            return;
        }
        // Example: with Use selected, clicking Ask yields Prompt, which differs from Read_Write,
        // so the page is marked and listeners are told.
        AccessSettings.icoSecuritySetting choice = _Use.Checked ? AccessSettings.icoSecuritySetting.Read_Write
            : _DontUse.Checked ? AccessSettings.icoSecuritySetting.None : AccessSettings.icoSecuritySetting.Prompt;
        if (choice != _SecuritySettings.securitySetting)
        {
            _SecuritySettings.securitySetting = choice;
            _NeedsSaving = true;
            OnSettingsChanged(EventArgs.Empty);
        }
    }
}
