using System;

namespace Obrotro.Commands.HelpGenerator.Attributes
{
  /// <summary>
  /// One help example of a command. "{0}" in the code stands for the command's name; examples are listed by their number.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
  public sealed class ExampleAttribute : Attribute
  {
    public ExampleAttribute(string code)
      : this(code, 1)
    {
    }

    public ExampleAttribute(string code, int number)
    {
      Code = code;
      Number = number;
    }

    public string Code { get; private set; }

    public int Number { get; private set; }

    public string Remarks { get; set; }
  }
}
