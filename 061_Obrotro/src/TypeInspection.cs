/*
 * Gets a member's name from a lambda such as () => Foo.Bar, so renaming the member also updates
 * the name string.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Obrotro.Properties;

namespace Obrotro
{
    public static class TypeInspection
    {
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "It's just the way that Expressions work")]
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "LambdaExpression is too generic and will fail with any other signature than that provided")]
        public static string NameOf<T>(Expression<Func<T>> expr)
        {
            if (expr == null)
            {
                throw new ArgumentNullException("expr");
            }

            // The lambda's body must itself be a member access; fields pass as well as properties.
            // A method call, a constant, or a value-type member converted to object (a Convert
            // node) is rejected.
            var memberExpression = expr.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException(Properties.Resources.ExpressionMustReferToAProperty, "expr");
            }

            return memberExpression.Member.Name;
        }
    }
}
