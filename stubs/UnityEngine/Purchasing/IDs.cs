// Stand-in for UnityEngine.Purchasing.IDs (Unity IAP).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// A product's ids in particular stores, by store name.
    /// </summary>
    public class IDs
    {
        private readonly Dictionary<string, string> idsByStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                idsByStore[store] = id;
            }
        }
    }
}
