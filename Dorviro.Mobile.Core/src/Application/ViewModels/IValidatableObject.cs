using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace Dorviro.Mobile.Core.Application.ViewModels
{
    /// <summary>
    /// A separate type from the DataAnnotations interface of the same name.
    /// </summary>
    public interface IValidatableObject
    {
        bool IsValid { get; }

        IEnumerable<ValidationResult> ValidateProperty(object value, string propertyName);

        Task<bool> ValidateAsync();

        bool Validate();
    }
}
