/// <summary>
/// Lets hover handling open and close dashboard panels without knowing their concrete types.
/// </summary>
public interface IOpenableDashboard
{
    /// <summary>
    /// Can be called on an element, which implements this function when the user hovers over it. This opens/unhides an extended studiObject.
    /// The new status of the extended studiObject has to be set by this function and ExtensionOpen needs to be updated accordingly.
    /// </summary>
    /// <param name="newOpenStatus">New status for studiObject (true = shown/opened).</param>
    void OpenExtension(bool newOpenStatus);
    
    /// <summary>
    /// Set and get the open/shown status of this extendedStudiObject.
    /// </summary>
    bool ExtensionOpen { get; set; }
}
