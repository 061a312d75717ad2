using System.Collections.Generic;

/**
 * Digital Display Port Information.
 */
namespace Solvimex.Display
{
    /**
     * information for each visible port.
     */
    public class DigitalDisplayPortInfo
    {
        /** port connector type. */
        private OutputTechnology _outtech;
        /** port connection status. */
        private bool _isconnected;

        /** property for the port connector type. */
        public OutputTechnology OutputConnector
        {
            get { return _outtech; }
            set { _outtech = value; }
        }

        /** property for the port connection status. */
        public bool IsConnected
        {
            get
            {
                return _isconnected;
            }
            set
            {
                _isconnected = value;
            }
        }

        public DigitalDisplayPortInfo(OutputTechnology outtech, bool isconnected)
        {
            _outtech = outtech;
            _isconnected = isconnected;
        }

        /** default constructor. */
        public DigitalDisplayPortInfo()
        {
            _outtech = OutputTechnology.Unknown;
            _isconnected = false;
        }
    }

    /**
     * information for display port group.
     */
    public class DigitalDisplayGroupInfo
    {
        /** port list. key is priority number. */
        private SortedDictionary<int, DigitalDisplayPortInfo> _connectors;

        /** default constructor. */
        public DigitalDisplayGroupInfo()
        {
            _connectors = new SortedDictionary<int, DigitalDisplayPortInfo>();
        }

        /** property for the port list. */
        public SortedDictionary<int, DigitalDisplayPortInfo> Connectors
        {
            get { return _connectors; }
        }

        /** property for the group output connector type name. */
        public OutputTechnology OutputConnector
        {
            get 
            {
                foreach (int i in _connectors.Keys)
                {
                    if(_connectors[i].IsConnected)
                    {
                        return _connectors[i].OutputConnector;
                    }
                }
                return OutputTechnology.Unknown;
            }
        }

        /** property for the group connection status. */
        public bool IsConnected
        {
            get
            {
                foreach (int i in _connectors.Keys)
                {
                    if (_connectors[i].IsConnected)
                    {
                        return true; 
                    }
                }
                return false;
            }
        }
    }
    

}
