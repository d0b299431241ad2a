/*
 * Models the player's server: capacities and RAM, storage and CPU usage, each with a warning flag.
 * The first time the RAM or storage setter sees the used share reach its configured threshold, it
 * sends a warning email through ProgramSupervisor.instance. The RAM setter also creates a
 * monitoring log message. Falling back below the threshold re-arms the warning. The CPU load
 * setter only tracks its flag. Capacities start from config values in the constructor, and usage
 * starts at zero.
 */
using System;

namespace SerializableData
{
    public class Server
    {
        
        
        private int storageUsed;
        private float ramUsed_GB, cpuLoad;

        /// <summary>
        /// Each flag stays true from the moment its threshold is reached until usage drops below it
        /// again, which keeps warnings from repeating on every update.
        /// </summary>
        private bool ramWarningThresholdReached = false, storageWarningThresholdReached = false, cpuWarningThresholdReached = false;

        public int RamCapacity { get; set; }
        public float RamUsed_GB
        {
            get => ramUsed_GB; set
            {
                ramUsed_GB = value;
                // Example: with capacity 16 and a threshold of 0.8, setting 13 gives 0.8125 and
                // sends the email; setting 14 next sends nothing; setting 10 clears the flag so
                // the next crossing warns again. A share exactly at the threshold counts as
                // reached.
                if (!ramWarningThresholdReached && RamPercentageUsed >= GameConfiguration.GameSettings.GameConfig.SERVER_RAM_CAPACITY_WARNING_THRESHOLD)
                {
                    ProgramSupervisor.instance.EMail.ReceiveEmail("Monitoring_Ram_Capacity_Warning.html", true);
                    _ = new MonitoringLogMessage("", "", "Warnung: Systemlast liegt über 80%. Leistungsupgrade empfohlen.", "");
                    ramWarningThresholdReached = true;
                }
                else if(RamPercentageUsed < GameConfiguration.GameSettings.GameConfig.SERVER_RAM_CAPACITY_WARNING_THRESHOLD)
                    ramWarningThresholdReached = false;


            }
        }
        /// <summary>
        /// A float divided by an int gives a float share; a capacity of zero yields infinity or NaN
        /// instead of an exception.
        /// </summary>
        public float RamPercentageUsed { get => RamUsed_GB / RamCapacity; }

        public int StorageCapacity { get; set; }
        public int StorageUsed
        {
            get => storageUsed; set
            {
                storageUsed = value;

                if (!storageWarningThresholdReached && StoragePercentageUsed >= GameConfiguration.GameSettings.GameConfig.SERVER_STORAGE_CAPACITY_WARNING_THRESHOLD)
                {
                    ProgramSupervisor.instance.EMail.ReceiveEmail("Monitoring_Storage_Capacity_Warning.html", true);
                    storageWarningThresholdReached = true;
                }else if (StoragePercentageUsed < GameConfiguration.GameSettings.GameConfig.SERVER_STORAGE_CAPACITY_WARNING_THRESHOLD)
                    storageWarningThresholdReached = false;
            }
        }
        /// <summary>
        /// Both values are ints, so the cast matters: 3 of 4 GB gives 0.75 instead of 0.
        /// </summary>
        public float StoragePercentageUsed { get => StorageUsed / (float)StorageCapacity; }

        public float CpuLoad
        {
            get => cpuLoad; set
            {
                cpuLoad = value;
                if (!cpuWarningThresholdReached && cpuLoad >= GameConfiguration.GameSettings.GameConfig.SERVER_CPU_LOAD_WARNING_THRESHOLD) cpuWarningThresholdReached = true;
                else if (cpuLoad < GameConfiguration.GameSettings.GameConfig.SERVER_CPU_LOAD_WARNING_THRESHOLD) cpuWarningThresholdReached = false;
            }
        }

        internal ServerUpgradeOptions GetUpgradeOptions()
        {
            return new ServerUpgradeOptions()
            {
                storage1Amount = GameConfiguration.GameSettings.GameConfig.STORAGE_UPGRADE_AMOUNT_SMALL,
                storage1Cost = GameConfiguration.GameSettings.GameConfig.STORAGE_UPGRADE_COST_SMALL,
                storage2Amount = GameConfiguration.GameSettings.GameConfig.STORAGE_UPGRADE_AMOUNT_BIG,
                storage2Cost = GameConfiguration.GameSettings.GameConfig.STORAGE_UPGRADE_COST_BIG,
                performance1Cost = GameConfiguration.GameSettings.GameConfig.RAM_UPGRADE_COST_SMALL,
                performance2Cost = GameConfiguration.GameSettings.GameConfig.RAM_UPGRADE_COST_BIG,
            };
        }

        public Server()
        {
            RamCapacity = GameConfiguration.GameSettings.GameConfig.SERVER_RAM_INITIAL_CAPACITY_GB;
            StorageCapacity = GameConfiguration.GameSettings.GameConfig.SERVER_STORAGE_INITIAL_CAPACITY_GB;
        }

    }

    [Serializable]
    public class ServerUpgradeOptions
    {
        public int storage1Amount, storage1Cost, storage2Amount, storage2Cost, performance1Cost, performance2Cost;
    }
}
