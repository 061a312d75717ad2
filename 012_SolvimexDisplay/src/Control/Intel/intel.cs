namespace Solvimex.Display.Control.Intel
{
}
