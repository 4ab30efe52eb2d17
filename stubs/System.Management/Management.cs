// Stand-in for Windows' WMI (System.Management), which does not run here. It holds only the
// members that DsMonitor's Win32_Printer calls, and answers "SELECT * FROM <class>" with the
// instances of that class in the plain text file named by the environment variable
// DSMONITOR_STUB_DATA, read afresh on every query: one instance a line, its class first, then
// its properties, all separated by ';':
//   Win32_Printer;Name=Photo 1;DriverName=DS-RX1;PortName=USB001;WorkOffline=False
//   Win32_PerfFormattedData_Spooler_PrintQueue;Name=Photo 1;Jobs=0
// Property values are strings; a property that the line does not name is null.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    /// <summary>
    /// Runs a WMI query.
    /// </summary>
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        /// <summary>
        /// Reads the instances of the queried class from the stand-in data file.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            string[] words = this.queryString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length != 4 || words[0] != "SELECT" || words[1] != "*" || words[2] != "FROM")
            {
                throw new NotSupportedException("Only SELECT * FROM <class> is answered: " + this.queryString);
            }

            var instances = new List<ManagementBaseObject>();
            foreach (string line in File.ReadAllLines(Environment.GetEnvironmentVariable("DSMONITOR_STUB_DATA")))
            {
                string[] fields = line.Split(';');
                if (fields[0] != words[3])
                {
                    continue;
                }

                var properties = new Dictionary<string, object>();
                for (int i = 1; i < fields.Length; i++)
                {
                    int separator = fields[i].IndexOf('=');
                    properties[fields[i].Substring(0, separator)] = fields[i].Substring(separator + 1);
                }
                instances.Add(new ManagementBaseObject(properties));
            }
            return new ManagementObjectCollection(instances);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// One instance of a WMI class.
    /// </summary>
    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementBaseObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName]
        {
            get
            {
                object value;
                this.properties.TryGetValue(propertyName, out value);
                return value;
            }
        }
    }

    /// <summary>
    /// The instances that a query found.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementBaseObject> instances;

        internal ManagementObjectCollection(List<ManagementBaseObject> instances)
        {
            this.instances = instances;
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(this.instances.GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Walks the instances.
        /// </summary>
        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private List<ManagementBaseObject>.Enumerator inner;

            internal ManagementObjectEnumerator(List<ManagementBaseObject>.Enumerator inner)
            {
                this.inner = inner;
            }

            public ManagementBaseObject Current
            {
                get { return this.inner.Current; }
            }

            object IEnumerator.Current
            {
                get { return this.Current; }
            }

            public bool MoveNext()
            {
                return this.inner.MoveNext();
            }

            public void Reset()
            {
                throw new NotSupportedException();
            }

            public void Dispose()
            {
            }
        }
    }
}
