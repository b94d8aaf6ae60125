/*
 * Base for models; each reports the flag that Model uses as its registry key.
 */
namespace Framework.Core
{
    public abstract class ModelBase
    {
        public abstract ModelFlag ModelFlag { get; }
    }
}
