using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;

namespace JalleRio.Windows.Common.Utils
{
    public static class PropertyHelper
    {
        /// <summary>
        /// Sets the flag property (e.g. () => CreateFailed, private setters too) to true, and
        /// back to false when the duration has passed.
        /// </summary>
        public static async Task SetFlagTemporary(Expression<Func<bool>> property, TimeSpan duration)
        {
            var member = (MemberExpression)property.Body;
            var propertyInfo = (PropertyInfo)member.Member;
            var owner = member.Expression == null ? null : Expression.Lambda(member.Expression).Compile().DynamicInvoke();

            propertyInfo.SetValue(owner, true);
            await Task.Delay(duration);
            propertyInfo.SetValue(owner, false);
        }
    }
}
