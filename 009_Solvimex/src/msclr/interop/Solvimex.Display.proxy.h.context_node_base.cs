namespace msclr.interop
{
    //Base context node that will allow us to conditionally 
    //generate a context block
    internal class context_node_base
    {
        public static bool _Needs_Context = true;
    }
}
