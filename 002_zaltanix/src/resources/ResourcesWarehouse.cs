using System;
using System.Collections.Generic;

namespace zaltanix.resources
{
    /// <summary>
    /// The stock the building rules spend from and refund to: one amount per resource id. The
    /// premium resource is the one whose model is flagged premium.
    /// </summary>
    public class ResourcesWarehouse
    {
        private readonly Dictionary<string, ResourceStaticModel> _models = new Dictionary<string, ResourceStaticModel>();
        private readonly Dictionary<string, int> _amounts = new Dictionary<string, int>();
        private string _premiumId;

        /// <summary>
        /// Takes the resource models; amounts already set are kept.
        /// </summary>
        public void InitWithArray(haxe.root.Array models)
        {
            for (int i = 0; i < models.length; i++)
            {
                ResourceStaticModel model = (ResourceStaticModel)models[i];
                _models[model.id] = model;
                if (model.premium)
                {
                    _premiumId = model.id;
                }
            }
        }

        public void Set(string id, int amount)
        {
            _amounts[id] = amount;
        }

        /// <summary>
        /// 0 for a resource that was never set.
        /// </summary>
        public int Get(string id)
        {
            int amount;
            return id != null && _amounts.TryGetValue(id, out amount) ? amount : 0;
        }

        public string GetPremiumId()
        {
            return _premiumId;
        }

        public int GetPremium()
        {
            return Get(_premiumId);
        }

        /// <summary>
        /// Premium cost of an amount of a resource, rounded up; 0 for an unknown resource.
        /// </summary>
        public int CalculateConversionToPremium(string id, int amount)
        {
            ResourceStaticModel model;
            if (amount <= 0 || id == null || !_models.TryGetValue(id, out model))
            {
                return 0;
            }
            return (int)Math.Ceiling(amount * model.conversion_to_premium);
        }
    }
}
