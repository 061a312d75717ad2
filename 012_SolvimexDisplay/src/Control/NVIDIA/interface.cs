namespace Solvimex.Display.Control.NVIDIA
{
}
