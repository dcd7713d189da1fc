using System;

namespace Obrotro.Commands.HelpGenerator.Attributes
{
  /// <summary>
  /// The value a parameter takes when it is not given, as its help shows it.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
  public sealed class ParameterDefaultValueAttribute : Attribute
  {
    public ParameterDefaultValueAttribute(object value)
    {
      Value = value;
    }

    public object Value { get; private set; }
  }
}
