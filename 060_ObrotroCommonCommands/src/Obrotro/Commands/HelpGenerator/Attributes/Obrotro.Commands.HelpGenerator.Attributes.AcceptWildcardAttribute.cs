using System;

namespace Obrotro.Commands.HelpGenerator.Attributes
{
  /// <summary>
  /// Marks a parameter whose values may hold wildcards, so its help says so.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
  public sealed class AcceptWildcardAttribute : Attribute
  {
  }
}
