using System;

namespace Obrotro.Commands.HelpGenerator.Attributes
{
  /// <summary>
  /// A related link of a command's help: another command (by its class) or a help topic (by its name).
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
  public sealed class RelatedLinkAttribute : Attribute
  {
    public RelatedLinkAttribute(Type cmdletType)
    {
      CmdletType = cmdletType;
    }

    public RelatedLinkAttribute(string topic)
    {
      Topic = topic;
    }

    public Type CmdletType { get; private set; }

    public string Topic { get; private set; }
  }
}
