using System.Collections.Generic;
using System.Linq;

namespace Zenject
{
    /// <summary>
    /// Binder step that supplies extra constructor arguments to a binding.
    /// </summary>
    public class ArgumentsBinder : ConditionBinder
    {
        public ArgumentsBinder(BindInfo bindInfo)
            : base(bindInfo)
        {
        }

        // Note that you can do the same thing by calling FromInstance() except for prefabs and game objects
        public ConditionBinder WithArguments(params object[] args)
        {
            // Replaces any arguments set before; calls do not accumulate.
            BindInfo.Arguments = InjectUtil.CreateArgList(args);
            return this;
        }

        public ConditionBinder WithArgumentsExplicit(IEnumerable<TypeValuePair> extraArgs)
        {
            // Explicit variant for when argument types must be given rather than inferred from
            // values.
            BindInfo.Arguments = extraArgs.ToList();
            return this;
        }
    }
}
