namespace msclr.interop
{
    using System;
    using System.Collections.Generic;

    //Our context class
    internal class marshal_context : IDisposable
    {
        public class internal_marshaler
        {
        }

        //Preserves the order of our context nodes for proper unmarshalling
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        private void clean_up()
        {
            foreach (object node in _clean_up_list)
            {
                IDisposable disposable = node as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                clean_up();
            }
        }

        //Auto cleanup for our marshalling operations.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
