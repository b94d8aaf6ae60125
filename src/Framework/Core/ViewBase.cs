/*
 * Base for views; each reports the flag that View uses as its registry key.
 */
namespace Framework.Core
{
    public abstract class ViewBase
    {
        public abstract ViewFlag ViewFlag { get; }
    }
}
