using System;
using System.Runtime.CompilerServices;

namespace Dorviro.Mobile.Infrastructure.Exceptions
{
    /// <summary>
    /// Exception thrown when a view in a data Item is not correct
    /// </summary>
    public class InvalidVisualObjectException : Exception
    {
        /// <summary>
        /// Default constructor private to not make him usable
        /// </summary>
        private InvalidVisualObjectException() { }

        /// <summary>
        /// Constructor with the parameters for the exception 
        /// </summary>
        /// <param name="inflatedtype">Type with error</param>
        /// <param name="name">Name of the member that generates the error</param>
        public InvalidVisualObjectException(Type inflatedtype, [CallerMemberName] string name = null) : base(string.Format("Invalid template inflated in {0}. Datatemplates must inflate to Xamarin.Forms.View(and subclasses) or a Xamarin.Forms.ViewCell(or subclasses).\nActual Type received: [{1}]", name, inflatedtype.Name))
        {
            InflatedType = inflatedtype;
            MemberName = name;
        }

        /// <summary>
        /// Type with error
        /// </summary>
        public Type InflatedType { get; set; }

        /// <summary>
        /// Name of the member that generates the error
        /// </summary>
        public string MemberName { get; set; }
    }
}
