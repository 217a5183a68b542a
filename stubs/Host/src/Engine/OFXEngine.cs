// Stands in for: the OFX parameter sets of the host's installed OFX video plug-ins (here the colour grading
// plug-in) and the IOFXPlugCOM access to one effect instance's parameter values. Values live in the project's
// effect data, so they are saved, undone and read back like the rest of the project.
using System;
using System.Collections.Generic;
using System.Linq;
using CalsaVel.Vegas;

namespace Host.Engine
{
    public class OFXParameterDef
    {
        public string Name, Label;
        public OFXParameterType Type;
        public object Default;
        public string[] Choices = new string[0];
    }

    public static class OFXParameterSets
    {
        public const string ColorGrading = "{Svfx:com.ellanix:colorgrading}";

        private static readonly Dictionary<string, List<OFXParameterDef>> mySets = new Dictionary<string, List<OFXParameterDef>>
        {
            { ColorGrading, BuildColorGrading() }
        };

        /// <summary>The parameter set of a plug-in, null for a plug-in without OFX parameters.</summary>
        public static List<OFXParameterDef> Of(string plugInUniqueID)
        {
            List<OFXParameterDef> set;
            return mySets.TryGetValue(plugInUniqueID ?? "", out set) ? set : null;
        }

        private static List<OFXParameterDef> BuildColorGrading()
        {
            var set = new List<OFXParameterDef>();
            Action<string, double> dbl = (n, d) => set.Add(new OFXParameterDef { Name = n, Label = n, Type = OFXParameterType.Double, Default = d });
            foreach (string wheel in new[] { "Lift", "Gamma", "Gain", "Offset" })
                foreach (string part in new[] { "R", "G", "B", "U", "V", "Y" })
                    dbl(wheel + "_" + part, wheel == "Lift" || part == "U" || part == "V" ? 0.0 : 1.0);
            foreach (string wheel in new[] { "Shadows", "Midtones", "Highlights", "Offset" })
                foreach (string part in new[] { "R", "G", "B", "U", "V", "Y" })
                    dbl("LogWheel_" + wheel + "_" + part, 0.0);
            dbl("LogWheel_LowThreshold", 0.333);
            dbl("LogWheel_HighThreshold", 0.55);
            dbl("SaturationAdjust", 1.0);
            dbl("ExposureAdjust", 0.0);
            dbl("ExposureLnAdjust", 0.0);
            dbl("BrightnessAdjust", 0.0);
            dbl("ContrastAdjust", 1.0);
            dbl("ContrastCtrAdjust", 0.5);
            dbl("TemperatureAdjust", 6500.0);
            dbl("TintAdjust", 0.0);
            dbl("HueAdjust", 0.0);
            dbl("SatAdjust", 1.0);
            dbl("ValAdjust", 0.0);
            dbl("InMinAdjust", 0.0);
            dbl("InMaxAdjust", 1.0);
            dbl("OutMinAdjust", 0.0);
            dbl("OutMaxAdjust", 1.0);
            for (int i = 0; i < 2; i++)
            {
                set.Add(new OFXParameterDef { Name = "LUTEnable_" + i, Label = "LUTEnable_" + i, Type = OFXParameterType.Boolean, Default = false });
                set.Add(new OFXParameterDef { Name = "LUTFilename_" + i, Label = "LUTFilename_" + i, Type = OFXParameterType.String, Default = "" });
                dbl("LUTGain_" + i, 1.0);
                set.Add(new OFXParameterDef { Name = "LUTInterpolation_" + i, Label = "LUTInterpolation_" + i, Type = OFXParameterType.Choice, Default = 0, Choices = new[] { "Trilinear", "Tetrahedral" } });
            }
            foreach (string curve in new[] { "Y", "R", "G", "B", "HvH", "HvS", "HvL", "SvS", "SvL", "LvS" })
                set.Add(new OFXParameterDef { Name = "Curve_" + curve, Label = "Curve_" + curve, Type = OFXParameterType.String, Default = "" });
            set.Add(new OFXParameterDef { Name = "AutoAdjust", Label = "AutoAdjust", Type = OFXParameterType.Integer, Default = 0 });
            return set;
        }
    }

    /// <summary>IOFXPlugCOM of one effect instance: parameter ids are indices in the plug-in's set.</summary>
    public class OFXPlugEngine : EngineObject
    {
        private readonly ProjectEngine myProject;
        private readonly EffectData myEffect;
        private readonly List<OFXParameterDef> mySet;

        public OFXPlugEngine(ProjectEngine project, EffectData effect, List<OFXParameterDef> set)
        {
            myProject = project;
            myEffect = effect;
            mySet = set;
        }

        private OFXParameterDef Def(int paramID)
        {
            if (paramID < 0 || paramID >= mySet.Count)
                throw new ArgumentException("no OFX parameter " + paramID);
            return mySet[paramID];
        }

        private object Get(int paramID)
        {
            object value;
            return myEffect.Params.TryGetValue(Def(paramID).Name, out value) ? value : Def(paramID).Default;
        }

        private void Set(int paramID, object value)
        {
            myEffect.Params[Def(paramID).Name] = value;
            myProject.Changed();
        }

        public void GetParameterCount(out int count) { count = mySet.Count; }

        public void GetParameterInfo(int paramID, out string name, out string label, out OFXParameterType type)
        {
            OFXParameterDef def = Def(paramID);
            name = def.Name;
            label = def.Label;
            type = def.Type;
        }

        public void FindParameter(string name, out int paramID) { paramID = mySet.FindIndex(d => d.Name == name); }
        public void GetChoices(int paramID, out string[] choices) { choices = Def(paramID).Choices.ToArray(); }
        public void ParameterChanged(int paramID) { myProject.Host.LogEvent("OFX parameter changed: " + Def(paramID).Name); }
        public void GetKeyframeCount(int paramID, out int count) { count = 0; }
        public void GetBool(int paramID, out bool value) { value = (bool)Get(paramID); }
        public void SetBool(int paramID, bool value) { Set(paramID, value); }
        public void GetChoice(int paramID, out int value) { value = (int)Get(paramID); }

        public void SetChoice(int paramID, int value)
        {
            if (value < 0 || value >= Def(paramID).Choices.Length)
                throw new ArgumentOutOfRangeException("value");
            Set(paramID, value);
        }

        public void GetInteger(int paramID, out int value) { value = (int)Get(paramID); }
        public void SetInteger(int paramID, int value) { Set(paramID, value); }
        public void GetDouble(int paramID, int dimension, out double value) { value = (double)Get(paramID); }
        public void SetDouble(int paramID, int dimension, double value) { Set(paramID, value); }
        public void GetString(int paramID, out string value) { value = (string)Get(paramID); }
        public void SetString(int paramID, string value) { Set(paramID, value ?? ""); }
    }
}
