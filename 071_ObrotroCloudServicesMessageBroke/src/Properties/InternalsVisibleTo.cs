using System.Runtime.CompilerServices;

// The tests start the broker (an internal class) as Program does in the console.
[assembly: InternalsVisibleTo("MessageBroker.Tests")]
