/*
 * Wraps one audio track of a project. Each track property calls Validate and then makes a single
 * myCOM call keyed by myTrackID. Getters seed a local default and return whatever the out
 * parameter receives. Assigning a bus track checks the kind and validity of the given bus before
 * its ID is passed on. CanAddEnvelope decides whether an envelope type is allowed from the
 * project's sub-bus and FX-bus counts.
 */
namespace CalsaVel.Vegas
{
    public class AudioTrack : Track
    {
        /// <summary>
        /// Takes an existing uint track ID instead of the index and name that the public
        /// constructors pass on.
        /// </summary>
        internal AudioTrack(Project project, uint id)
            : base(project, id)
        {
        }

        public AudioTrack(Project project, int index, string name)
            : base(project, index, name)
        {
        }

        /// <summary>
        /// Constructors without a Project argument bind to Project.ActiveProject. The shorter ones
        /// pass null as the name, and the parameterless one also passes -1 as the index.
        /// </summary>
        public AudioTrack(int index, string name)
            : base(Project.ActiveProject, index, name)
        {
        }

        public AudioTrack(int index)
            : base(Project.ActiveProject, index, null)
        {
        }

        public AudioTrack()
            : base(Project.ActiveProject, -1, null)
        {
        }

        /// <summary>
        /// Casting both sides to Track makes this call Track's operator. Comparing them as
        /// AudioTrack here would call this same operator again and recurse without end.
        /// </summary>
        public static bool operator ==(AudioTrack a, AudioTrack b)
        {
            return (Track)a == (Track)b;
        }

        public static bool operator !=(AudioTrack a, AudioTrack b)
        {
            return (Track)a != (Track)b;
        }

        /// <summary>
        /// Equals and GetHashCode only delegate to Track. They are overridden alongside the
        /// operators so all three share one notion of equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override MediaType MediaType
        {
            get
            {
                return MediaType.Audio;
            }
        }

        public override bool IsAudio()
        {
            return true;
        }

        public override bool IsVideo()
        {
            return false;
        }

        public bool InvertPhase
        {
            get
            {
                Validate();
                bool invert = false;
                myCOM.GetInvertPhase(myTrackID, out invert);
                return invert;
            }
            set
            {
                Validate();
                myCOM.SetInvertPhase(myTrackID, value);
            }
        }

        public float Volume
        {
            get
            {
                Validate();
                float volumeTrim = 0;
                myCOM.GetAudioVolumeTrim(myTrackID, out volumeTrim);
                return volumeTrim;
            }
            set
            {
                Validate();
                myCOM.SetAudioVolumeTrim(myTrackID, value);
            }
        }

        /// <summary>
        /// AutomatedPanX calls GetAudioPanX/SetAudioPanX, while PanX below calls the ...Trim
        /// methods. These are different COM calls, so keep the two properties apart when editing.
        /// </summary>
        public float AutomatedPanX
        {
            get
            {
                Validate();
                float panXTrim = 0;
                myCOM.GetAudioPanX(myTrackID, out panXTrim);
                return panXTrim;
            }
            set
            {
                Validate();
                myCOM.SetAudioPanX(myTrackID, value);
            }
        }

        public AutomationControlAutomationState PanXAutomationState
        {
            get
            {
                Validate();
                AutomationControlAutomationState state;
                myCOM.GetPanXAutomationState(myTrackID, out state);
                return state;
            }
        }

        /// <summary>
        /// PanXTouch, AutomationWritingMode and AutomationState are write-only, so code that reads
        /// them does not compile.
        /// </summary>
        public bool PanXTouch
        {
            set
            {
                Validate();
                myCOM.SetPanXTouch(myTrackID, value);
            }
        }

        public AutomationWritingMode AutomationWritingMode
        {
            set
            {
                Validate();
                myCOM.SetAutomationWritingMode(myTrackID, value);
            }
        }

        public AutomationReadWriteState AutomationState
        {
            set
            {
                Validate();
                myCOM.SetAutomationState(myTrackID, value);
            }
        }


        public float PanX
        {
            get
            {
                Validate();
                float panXTrim = 0;
                myCOM.GetAudioPanXTrim(myTrackID, out panXTrim);
                return panXTrim;
            }
            set
            {
                Validate();
                myCOM.SetAudioPanXTrim(myTrackID, value);
            }
        }

        public float PanY
        {
            get
            {
                Validate();
                float panYTrim = 0;
                myCOM.GetAudioPanYTrim(myTrackID, out panYTrim);
                return panYTrim;
            }
            set
            {
                Validate();
                myCOM.SetAudioPanYTrim(myTrackID, value);
            }
        }

        public float PanCenter
        {
            get
            {
                Validate();
                float panCenterTrim = 0;
                myCOM.GetAudioPanCenterTrim(myTrackID, out panCenterTrim);
                return panCenterTrim;
            }
            set
            {
                Validate();
                myCOM.SetAudioPanCenterTrim(myTrackID, value);
            }
        }

        public bool ArmRecord
        {
            get
            {
                Validate();
                bool recordEnable = false;
                myCOM.GetArmRecord(myTrackID, out recordEnable);
                return recordEnable;
            }
            set
            {
                Validate();
                myCOM.SetArmRecord(myTrackID, value);
            }
        }

        /// <summary>
        /// Neither overload calls Validate. The event is built with this track's project and added
        /// through the Events collection, and that same instance is returned. Here start, length
        /// and the last argument are all null.
        /// </summary>
        public AudioEvent AddAudioEvent()
        {
            AudioEvent addAudioEvent = new AudioEvent(myProject, null, null, null);
            Events.Add(addAudioEvent);
            return addAudioEvent;
        }

        public AudioEvent AddAudioEvent(Timecode start, Timecode length)
        {
            AudioEvent addAudioEvent = new AudioEvent(myProject, start, length, null);
            Events.Add(addAudioEvent);
            return addAudioEvent;
        }

        public override BusTrack BusTrack
        {
            get
            {
                // Each read returns a new AudioBusTrack wrapper built from whatever ID GetBusTrack
                // writes. If nothing is written, the ID stays -1.
                Validate();
                int busTrackID = -1;
                myCOM.GetBusTrack(myTrackID, out busTrackID);
                return new AudioBusTrack(myProject, busTrackID);
            }
            set
            {
                Validate();
                // A null value skips every check and sends ID 0 to SetBusTrack.
                int busTrackID = 0;
                if (null != value)
                {
                    // Only an AudioBusTrack that is not also an AudioFXBusTrack is accepted. A bus
                    // that fails IsValid is rejected with the same exception and message.
                    if ((!(value is AudioBusTrack)) ||
                        (value is AudioFXBusTrack))
                    {
                        throw new System.ArgumentException(Vegas.LRZ("errAssignBusTrack"));
                    }
                    if (!value.IsValid())
                    {
                        throw new System.ArgumentException(Vegas.LRZ("errAssignBusTrack"));
                    }
                    busTrackID = value.ID;
                }
                myCOM.SetBusTrack(myTrackID, busTrackID);
            }
        }

        /// <summary>
        /// Sub-bus and FX-bus types map to a position by subtracting 3 or 64 from the enum value.
        /// They are allowed only while that position is below the project's count of that bus kind.
        /// Any other type is allowed if its value is 0, if it is Pan, or if Track allows it.
        /// </summary>
        public override bool CanAddEnvelope(EnvelopeType type)
        {
            int busTrackCount;

            if (Envelope.IsSubBusType(type))
            {
                myProject.GetCOM().GetBusTrackCount(BusType.SubBus, out busTrackCount);
                // For example, a sub-bus type with value 5 gives position 2, which passes only
                // when the project has at least 3 sub buses.
                int typeValue = (int)type - 3;
                return (typeValue < busTrackCount);
            }
            else if (Envelope.IsFXBusType(type))
            {
                myProject.GetCOM().GetBusTrackCount(BusType.FXBus, out busTrackCount);
                int typeValue = (int)type - 64;
                return (typeValue < busTrackCount);
            }
            return
                (((int)(type) == 0) ||
                 (type == EnvelopeType.Pan) ||
                 base.CanAddEnvelope(type));
        }
    }
}
