/*
 * Loads a site's modules, themes and XML configurations from three folders under one base
 * directory and keeps them in memory. Load is the only way to build an instance. It stores the
 * directory, creates one XmlSerializer per XML type, then calls ResetConfiguration, which rescans
 * modules, themes and configurations in that order. Each scan empties its own list before
 * refilling it, so a later ResetConfiguration replaces everything found before.
 */
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

namespace MvcEx.Configuration
{
    public sealed class MvcExApplicationConfiguration
    {
        XmlSerializer mConfigurationSerializer;
        XmlSerializer mModuleSerializer;
        string mBaseDir;

        List<MvcExModule> mModules = new List<MvcExModule>();
        List<MvcExConfiguration> mConfigurations = new List<MvcExConfiguration>();
        List<string> mThemes = new List<string>();

        /// <summary>
        /// ToArray hands out a new array on each call, so callers can't add to or remove from the
        /// internal list.
        /// </summary>
        public MvcExConfiguration[] Configurations
        {
            get
            {
                return mConfigurations.ToArray();
            }
        }

        public string[] Themes
        {
            get
            {
                return mThemes.ToArray();
            }
        }

        private MvcExApplicationConfiguration(string baseDir)
        {
            mConfigurationSerializer = new XmlSerializer(typeof(MvcExConfiguration));
            mModuleSerializer = new XmlSerializer(typeof(MvcExModule));
            mBaseDir = baseDir;
        }

        /// <summary>
        /// The scans run one after another with no rollback. If one throws, for example on a
        /// missing folder or a malformed file, earlier lists already hold new results, its own list
        /// is empty or partly filled, and later lists keep their old contents.
        /// </summary>
        public void ResetConfiguration()
        {
            string moduleDir = Path.Combine(mBaseDir, MvcExConstants.MODULE_DIRECTORY);
            ScanModules(moduleDir);

            string themeDirectory = Path.Combine(mBaseDir, MvcExConstants.THEME_DIRECTORY);
            ScanThemes(themeDirectory);

            string configurationsDirectory = Path.Combine(mBaseDir, MvcExConstants.CONFIG_DIRECTORY);
            ScanConfigurations(configurationsDirectory);
        }

        public MvcExModule GetModuleById(string id)
        {
            // Matching ignores case. SingleOrDefault returns null when no module matches and
            // throws if more than one does.
            return mModules.SingleOrDefault(x => string.Compare(x.Id, id, true) == 0);   
        }

        private void ScanConfigurations(string configDirectory)
        {
            mConfigurations.Clear();

            // Top-level files matching *.xml are each deserialized as one MvcExConfiguration;
            // subfolders aren't searched.
            foreach (var file in Directory.GetFiles(configDirectory, "*.xml"))
            {
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    MvcExConfiguration config = (MvcExConfiguration)mConfigurationSerializer.Deserialize(fs);
                    mConfigurations.Add(config);
                }
            }
        }

        private void ScanThemes(string themeDirectory)
        {
            mThemes.Clear();

            foreach (var subdir in Directory.GetDirectories(themeDirectory))
            {
                mThemes.Add(new DirectoryInfo(subdir).Name);
            }
        }

        private void ScanModules(string moduleDirectory)
        {
            mModules.Clear();

            foreach (var subdir in Directory.GetDirectories(moduleDirectory))
            {
                string manifestFile = Path.Combine(subdir, MvcExConstants.MODULE_CONFIG_FILENAME);

                // A subfolder without the manifest file is skipped rather than treated as an
                // error.
                if(!File.Exists(manifestFile))
                {
                    continue;
                }

                using (FileStream fs = new FileStream(manifestFile, FileMode.Open, FileAccess.Read))
                {
                    MvcExModule module = (MvcExModule)mModuleSerializer.Deserialize(fs);
                    // The Id always comes from the folder name and replaces any value read from
                    // the manifest, so GetModuleById matches against folder names.
                    module.Id = new DirectoryInfo(subdir).Name;
                    mModules.Add(module);
                }
            }
        }

        public static MvcExApplicationConfiguration Load(string baseDir)
        {
            MvcExApplicationConfiguration appConfig = new MvcExApplicationConfiguration(baseDir);
            appConfig.ResetConfiguration();
            return appConfig;
        }
    }
}
