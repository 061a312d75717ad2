using System.Security;
using Solvimex.Display.Control;

namespace Solvimex.Display.Control.Intel
{
}
