/*
 * Validation attribute that passes only when the decorated value compares above another property
 * of the same object, looked up by name through reflection when validation runs.
 */
using System.ComponentModel.DataAnnotations;

namespace LANVANIXViewer.Helpers;

public sealed class GreaterThanAttribute(string propertyName) : ValidationAttribute
{
  public string PropertyName { get; } = propertyName;

  protected override ValidationResult IsValid(object value, ValidationContext validationContext)
  {
    object instance = validationContext.ObjectInstance;
    object referenceValue = instance.GetType().GetProperty(PropertyName).GetValue(instance);

    // Equal values fail, since a tie compares as 0.
    return ((IComparable)value).CompareTo(referenceValue) > 0
      ? ValidationResult.Success
      : new ValidationResult("The current value is smaller than the other one");
  }
}
