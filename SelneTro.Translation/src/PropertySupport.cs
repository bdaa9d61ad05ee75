/*
 * Turns a lambda such as () => Title into the name "Title", so change notifications can name a
 * property without a string literal. A field, a static property or any other body shape throws
 * ArgumentException.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace SelneTro.Translation
{
    public static class PropertySupport
    {
        public static string ExtractPropertyName<T>(Expression<System.Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new System.ArgumentNullException("propertyExpression");
            }

            // A boxed value such as () => Count with T as object has a Convert body, not a
            // MemberExpression, and is rejected here.
            var memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new System.ArgumentException("memberExpression is null", "propertyExpression");
            }

            var property = memberExpression.Member as PropertyInfo;
            if (property == null)
            {
                throw new System.ArgumentException("property is null", "propertyExpression");
            }

            var method = property.GetMethod;
            if (method.IsStatic)
            {
                throw new System.ArgumentException("Method is static", "propertyExpression");
            }

            return memberExpression.Member.Name;
        }
    }
}
