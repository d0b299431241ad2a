/// <summary>
/// Lets hover handling open and close dashboard panels without knowing their concrete types.
/// </summary>
public interface IOpenableDashboard
{
    /// <summary>
    /// Can be called on an element, which implements this function when the user hovers over it. This opens/unhides an extension panel.
    /// The new status of the extension panel has to be set by this function and ExtensionOpen needs to be updated accordingly.
    /// </summary>
    /// <param name="newOpenStatus">New status for the extension panel (true = shown/opened).</param>
    void OpenExtension(bool newOpenStatus);
    
    /// <summary>
    /// Set and get the open/shown status of this extension panel.
    /// </summary>
    bool ExtensionOpen { get; set; }
}
