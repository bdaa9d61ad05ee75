using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack
{
    /// <summary>
    /// Turns a [DataContract] filter property object into engine filter properties.
    /// </summary>
    public static class DataMemberExtension
    {
        /// <summary>
        /// The [DataMember] properties that have a value, keyed by their data member name.
        /// </summary>
        public static Dictionary<string, object> ToDictionaryByDataMember(this object model)
        {
            return model.GetType().GetProperties()
                .Select(p => new { Property = p, Member = p.GetCustomAttribute<DataMemberAttribute>() })
                .Where(t => t.Member != null && t.Property.GetValue(model) != null)
                .ToDictionary(t => t.Member.Name ?? t.Property.Name, t => t.Property.GetValue(model));
        }
    }
}
