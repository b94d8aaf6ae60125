/*
 * Registry of model objects keyed by ModelFlag, one model per flag, with typed lookup and
 * reflection-based reads and writes of public properties by name. Registering a duplicate flag or
 * unregistering a missing one logs an error instead of throwing. Lookups and property access on an
 * unregistered flag return null or do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Framework.Core
{
    public class Model
    {
        public CALRENOFrame CalrenoFrame { get; }

        private Dictionary<ModelFlag, ModelBase> allRegistedModels = new Dictionary<ModelFlag, ModelBase>();

        public Model(CALRENOFrame calrenoFrame)
        {
            CalrenoFrame = calrenoFrame;
        }

        public void RegistModel(ModelBase modelBase)
        {
            // A second model with the same flag is rejected, and the first one is kept.
            if (allRegistedModels.ContainsKey(modelBase.ModelFlag))
            {
                Debug.LogError($" {modelBase.ModelFlag} ever registed!");
                return;
            }

            allRegistedModels[modelBase.ModelFlag] = modelBase;
        }

        public void UnregistModel(ModelBase modelBase)
        {
            if (allRegistedModels.ContainsKey(modelBase.ModelFlag))
            {
                allRegistedModels.Remove(modelBase.ModelFlag);
                return;
            }

            Debug.LogError($"{modelBase.ModelFlag} not exist, can not unregist!");
        }

        public T GetModel<T>(ModelFlag modelFlag) where T : ModelBase
        {
            ModelBase modelBase;
            if (allRegistedModels.TryGetValue(modelFlag, out modelBase))
            {
                // The cast throws InvalidCastException if the model registered under this flag is
                // not a T.
                return (T)modelBase;
            }

            return null;
        }

        public void SetModelValue(ModelFlag modelFlag, string property, object value)
        {
            ModelBase modelBase;
            if (allRegistedModels.TryGetValue(modelFlag, out modelBase))
            {
                // The name must match a public instance property exactly. Otherwise GetProperty
                // returns null and the following call throws.
                var pro = modelBase.GetType().GetProperty(property);
                pro.SetValue(modelBase, value);
            }
        }

        public object GetModelValue(ModelFlag modelFlag, string property)
        {
            ModelBase modelBase;
            if (allRegistedModels.TryGetValue(modelFlag, out modelBase))
            {
                var pro = modelBase.GetType().GetProperty(property);
                return pro.GetValue(modelBase);
            }



            return null;
        }
    }
}
