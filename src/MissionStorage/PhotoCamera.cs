using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace torsaFen.MissionStorage
{
    /// <summary>
    /// The survey's payload: its sensor figures come from the chosen preset; Overlap and Sidelap
    /// are percentages of the image along and across the lanes.
    /// </summary>
    [Serializable]
    public class PhotoCamera
    {
        public enum PayloadType { PhotoCamera, Lidar }

        private string _presetName = "";

        public int Sidelap = 60;
        public int Overlap = 70;
        public PayloadType payloadType = PayloadType.PhotoCamera;
        public double maxRecomendedHeight = 120;
        public CameraPreset.Preset Sensor = new CameraPreset.Preset();

        /// <summary>Setting a preset's name loads its sensor and payload figures.</summary>
        public string CameraPresetName
        {
            get => _presetName;
            set
            {
                var preset = CameraPreset.GetInstance().Get(value);
                if (preset == null) return;
                _presetName = value;
                Sensor = preset;
                payloadType = preset.Payload;
                maxRecomendedHeight = preset.MaxRecommendedHeight;
            }
        }

        /// <summary>
        /// The overlap (%) that images triggerDistance apart give, to 4 decimals so that a
        /// distance rounded to a float gives back its whole percentage.
        /// </summary>
        public double GetOverlap(double triggerDistance, double groundResHeight) => Lap(triggerDistance, groundResHeight);

        /// <summary>The sidelap (%) that lanes spacing apart give.</summary>
        public double GetSidelap(double spacing, double groundResWidth) => Lap(spacing, groundResWidth);

        private static double Lap(double distance, double image) =>
            image > 0 ? Math.Max(0, Math.Round((1 - distance / image) * 100, 4)) : 0;
    }

    /// <summary>The payload presets shipped beside the program in CameraPresets.json.</summary>
    public class CameraPreset
    {
        /// <summary>Sensor size and focal length in mm, image size in pixels.</summary>
        [Serializable]
        public class Preset
        {
            public string Name;
            public double SensorWidth, SensorHeight, FocalLength, ImageWidth, ImageHeight;
            public PhotoCamera.PayloadType Payload;
            public double MaxRecommendedHeight;
        }

        private static CameraPreset _instance;
        private readonly List<Preset> _presets;

        private CameraPreset()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CameraPresets.json");
            _presets = JsonConvert.DeserializeObject<List<Preset>>(File.ReadAllText(path));
        }

        public static CameraPreset GetInstance() => _instance ??= new CameraPreset();

        public string[] GetCameraPresets() => _presets.Select(p => p.Name).ToArray();

        public Preset Get(string name) => _presets.FirstOrDefault(p => p.Name == name);
    }
}
