using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telerik.WinControls.UI;

namespace xWaveSimulator
{
    /// <summary>
    /// Remembers the brokers used, one per line, in brokers.txt in the user's application-data
    /// folder under the application's name.
    /// </summary>
    public class BrokerStorageService
    {
        private readonly string _filePath;

        public BrokerStorageService(string appName)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), appName);
            Directory.CreateDirectory(folder);
            _filePath = Path.Combine(folder, "brokers.txt");
        }

        private List<string> LoadBrokers()
        {
            return File.Exists(_filePath)
                ? File.ReadAllLines(_filePath).Where(l => l.Trim().Length > 0).ToList()
                : new List<string>();
        }

        /// <summary>
        /// Adds the address unless it is already known.
        /// </summary>
        public void SaveBroker(string address)
        {
            var brokers = LoadBrokers();
            if (string.IsNullOrWhiteSpace(address) || brokers.Contains(address))
                return;
            brokers.Add(address);
            File.WriteAllLines(_filePath, brokers);
        }

        public void LoadBrokersInto(CommandBarDropDownList list)
        {
            list.Items.Clear();
            foreach (var broker in LoadBrokers())
                list.Items.Add(broker);
        }
    }
}
