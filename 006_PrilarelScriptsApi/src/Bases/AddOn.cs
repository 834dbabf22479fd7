/*
 * Base for add-on scripts that supply a menu item and may react to shutdown.
 */
using Prilarel.Scripts.Api.Interfaces;

namespace Prilarel.Scripts.Api.Bases;

public abstract class AddOn: Script
{
    public IWindowProvider? WindowProvider { get; set; }

    public abstract object CreateMenuItem();
    public virtual void OnShutdown() { }
}
