using System.Security;
namespace Solvimex.Display.Control.Intel
{
}
