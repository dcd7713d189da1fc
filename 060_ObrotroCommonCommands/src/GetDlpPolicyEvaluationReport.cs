namespace Obrotro.Common.Commands
{
}
