using System.Collections.Generic;

namespace Obrotro.Commands.HelpGenerator.Attributes
{
  /// <summary>
  /// What a provider tells the help generator: the item types of its drive and the dynamic properties that a provider
  /// cmdlet (Get-Item, ...) takes for a noun.
  /// </summary>
  public interface IProviderHelp
  {
    IEnumerable<string> ProviderItemTypes { get; }

    DynamicPropertiesByCmdlet GetDynamicPropertyFromCmdlet(string provCmdlet, string noun);
  }

  /// <summary>
  /// The dynamic properties of one provider cmdlet; a provider that has none returns null.
  /// </summary>
  public class DynamicPropertiesByCmdlet
  {
  }
}
