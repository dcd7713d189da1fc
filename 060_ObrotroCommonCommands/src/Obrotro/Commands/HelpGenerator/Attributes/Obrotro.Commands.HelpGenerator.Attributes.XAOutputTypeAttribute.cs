/*
 * Tags a class with one Type, which derived classes inherit and which is stored unchecked.
 */
using System;

namespace Obrotro.Commands.HelpGenerator.Attributes
{
  [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
  public sealed class XAOutputTypeAttribute : Attribute
  {
    public XAOutputTypeAttribute(Type outputType)
    {
      OutputType = outputType;
    }

    /// <summary>
    /// Set only by the constructor, so a null argument stays null.
    /// </summary>
    public Type OutputType { get; private set; } 
  }
}
