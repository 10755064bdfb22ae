using System;
using System.Linq.Expressions;
using System.Reflection;

namespace VALNOTEC.Core
{
    /// <summary>
    /// Small expression helpers: the member a lambda reads, typed parameters and compiled lambdas.
    /// </summary>
    public static class Linq
    {
        /// <summary>
        /// Returns the member the lambda's body reads, e.g. data => data.Attachments.Items gives Items.
        /// </summary>
        public static MemberInfo Member<T, TResult>(Expression<Func<T, TResult>> expression)
        {
            return ((MemberExpression)expression.Body).Member;
        }

        public static Expression<Func<T, TResult>> Expr<T, TResult>(Expression<Func<T, TResult>> expression)
        {
            return expression;
        }

        public static ParameterExpression Parameter<T>(string name)
        {
            return Expression.Parameter(typeof(T), name);
        }

        public static void CompileTo<TDelegate>(Expression body, out TDelegate result, params ParameterExpression[] parameters)
        {
            result = Expression.Lambda<TDelegate>(body, parameters).Compile();
        }
    }
}
