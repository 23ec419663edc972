using System;
using System.Linq.Expressions;


namespace Solsalix.SyncAxisConfig.Mvvm
{
    /// <summary>
    /// Resolves member names and values from expression trees, such as () =&gt; Caption or x =&gt;
    /// x.Title.
    /// </summary>
    public static class TypeInformation
    {
        #region	Public Static Functions

        public static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            // The cast only yields null when property itself is null.
            var lambda = property as LambdaExpression;
            if (lambda == null)
                throw new ArgumentNullException("property");

            // Only the outermost member counts: () => Caption gives "Caption", and () =>
            // Caption.Length gives "Length". Method calls or constants give null.
            if (lambda.Body.NodeType == ExpressionType.MemberAccess)
            {
                return ((MemberExpression)lambda.Body).Member.Name;
            }
            return null;
        }

        public static string GetPropertyName<TType>(Expression<Func<TType,object>> expression)
        {
            LambdaExpression lambda = expression;
            if (lambda == null)
                throw new ArgumentNullException("expression");

            MemberExpression memberExpression = null;
            // A value-type member in a Func<TType, object> is boxed, so x => x.IsChecked arrives
            // wrapped in a Convert node.
            if (lambda.Body.NodeType == ExpressionType.Convert)
            {
                // If the converted operand is not a member access, this is null and the method
                // returns null.
                memberExpression = ((lambda.Body as UnaryExpression).Operand as MemberExpression);
            }
            else if (lambda.Body.NodeType == ExpressionType.MemberAccess)
            {
                memberExpression = lambda.Body as MemberExpression;
            }

            if (memberExpression != null)
                return memberExpression.Member.Name;

            return null;
        }

        #endregion	//	Public Static Functions


        #region	Extensions

        /// <summary>
        /// Sets the Value of the Property by using it's expresession
        /// - thee properties expression can either be ordinary or explicit
        /// </summary>
        /// <typeparam name="T">The Type the property exists on</typeparam>
        /// <typeparam name="TProp">The Type of the Property</typeparam>
        /// <param name="instance">The instance of the Type that has the property</param>
        /// <param name="propertyExpression">The Property epression in the form of x=> x.Property</param>
        /// <param name="value">The value to set the property to</param>
        public static void SetPropertyValue<T, TProp>(this T instance, Expression<Func<T, TProp>> propertyExpression, TProp value)
        {
            // The body must be a direct property access; a field or any other expression throws
            // rather than setting a value.
            if (propertyExpression != null)
            {
                ((System.Reflection.PropertyInfo)(propertyExpression.Body as System.Linq.Expressions.MemberExpression).Member).SetValue(instance, value, null);
                return;
            }
            else
                throw new InvalidOperationException();
        }


        /// <summary>
        /// Gets the Value of the Property by using it's expresession
        /// - thee properties expression can either be ordinary or explicit
        /// </summary>
        /// <typeparam name="T">The Type the property exists on</typeparam>
        /// <typeparam name="TProp">The Type of the Property</typeparam>
        /// <param name="instance">The instance of the Type that has the property</param>
        /// <param name="propertyExpression">The Property epression in the form of x=> x.Property</param>
        public static TProp GetPropertyValue<T, TProp>(this T instance, Expression<Func<T, TProp>> propertyExpression)
        {
            if (propertyExpression != null)
                return (TProp)((System.Reflection.PropertyInfo)(propertyExpression.Body as MemberExpression).Member).GetValue(instance, null);

            // A null expression throws InvalidOperationException, not ArgumentNullException.
            throw new InvalidOperationException();
        }
        #endregion	//	Extensions
    }
}
