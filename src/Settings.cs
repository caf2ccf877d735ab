using System.Collections.Generic;

namespace WeighbridgeModule
{
    /// <summary>
    /// What this installation is: the site whose tickets it lists and the scale it works at.
    /// </summary>
    class InstallationSettings
    {
        public int ScaleSiteNumber { get; set; }

        public int ScaleId { get; set; }
    }

    class Settings
    {
        public List<CameraSetting> Cameras { get; set; } = new List<CameraSetting>();
    }

    /// <summary>
    /// A network camera: the scale it watches and the address that serves its snapshot as a JPEG.
    /// </summary>
    class CameraSetting
    {
        public string Name { get; set; }

        public int ScaleId { get; set; }

        public string SnapshotUrl { get; set; }
    }
}
