namespace Web.Core
{
    /// <summary>
    /// Where a web activity runs: on this machine (056 calls it Windows, 056's picker converter Chrome,
    /// 057 Automation: one value, the default) or in a Citrix session.
    /// </summary>
    public enum RuntimerKind
    {
        Windows,
        Citrix,
        Automation = Windows,
        Chrome = Windows
    }
}
