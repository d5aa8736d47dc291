/*
 * An action task that declares no members of its own.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Actions
{
    [Category("✫ Utility")]
    public class DoNothing : ActionTask
    {
    }
}
