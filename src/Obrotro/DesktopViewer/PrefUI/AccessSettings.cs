namespace Obrotro.DesktopViewer.PrefUI;

/// <summary>
/// A session's access setting for one kind of local resource, packed into one integer: the choice
/// in bits 0-1, then the Disabled (policy), Remember and NoPersist bits. Zero is an enabled setting
/// that asks each time, is not remembered and may be.
/// </summary>
internal class AccessSettings
{
    internal enum icoSecuritySetting
    {
        Prompt = 0,
        None = 1,
        Read = 2,
        Read_Write = 3,
    }

    private const int SettingMask = 0x3;
    private const int DisabledBit = 0x100;
    private const int RememberBit = 0x200;
    private const int NoPersistBit = 0x400;

    public icoSecuritySetting securitySetting;

    public bool Enabled;

    public bool Remember;

    public bool AllowPersist;

    public void SetAbsoluteValue(int value)
    {
        securitySetting = (icoSecuritySetting)(value & SettingMask);
        Enabled = (value & DisabledBit) == 0;
        Remember = (value & RememberBit) != 0;
        AllowPersist = (value & NoPersistBit) == 0;
    }

    public int GetAbsoluteValue()
    {
        return (int)securitySetting | (Enabled ? 0 : DisabledBit) | (Remember ? RememberBit : 0) | (AllowPersist ? 0 : NoPersistBit);
    }
}
