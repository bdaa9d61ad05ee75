/*
 * Json.NET includes every member it would otherwise ignore, such as those marked JsonIgnore,
 * because each created property has Ignored cleared.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Reflection;

namespace SelneTro.TemplateService.JsonExt
{
    public class AllPropertiesResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty prop = base.CreateProperty(member, memberSerialization);
            prop.Ignored = false;
            return prop;
        }
    }
}
