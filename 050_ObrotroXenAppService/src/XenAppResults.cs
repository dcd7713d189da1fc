using Obrotro.XenApp.Commands;


namespace Obrotro.XenApp.Service
{
}
