/*
 * Holds plain serializable data for project notes: a user with a name and a numeric color, and a
 * note item with an id, text, timestamp, timecode, optional label and color overrides, and a
 * status. Neither class validates or converts anything. Every property reads or writes its backing
 * field directly, so timestamps and timecodes stay as the strings callers supply.
 */
using System;


namespace CalsaVel.Vegas.ProjectNotes
{
    [Serializable]
    public class ProjectNoteUser
    {
        private string m_nameStr;
        private int m_colorId;
        /// <summary>
        /// Starts a user with an empty name and color zero, so Name never returns null until a
        /// caller sets it to null.
        /// </summary>
        public ProjectNoteUser()
        {
            m_nameStr = "";
            m_colorId = 0;
        }
        public string Name
        {
            get { return m_nameStr; }
            set { m_nameStr = value;}
        }
        public int Color
        {
            get { return m_colorId; }
            set { m_colorId = value;}
        }
 
    }

    //This class represents an individual project note.
    [Serializable]
    public class ProjectNoteItem
    {
        /// <summary>
        /// This fixed value is held per instance, so field-based serialization of this
        /// [Serializable] class stores it with every item.
        /// </summary>
        private Guid ProjectNotesList = new Guid("4967EDFE-AF93-4362-8A16-DE5481DA998E");

        private int m_id;
        private string m_note;               //task or note description
        private string m_timestamp;            //time of the note
        private string m_timecode;
        private bool m_useOverrideLabel;
        private string m_overrideLabel;
        private bool m_useOverrideColor;
        private int m_overrideColorId;
        private ProjectNoteStatus m_status;

        #region Construction
        /// <summary>
        /// Stores the override color and label, but the UseOverrideColor and UserOverrideLabel
        /// flags stay false until they are set separately. Status keeps the enum's default value.
        /// </summary>
        public ProjectNoteItem(int id, string timestamp, string note, string timecode, int colorID, string label)
        {
            m_id = id;
            OverrideColorId = colorID;
            OverrideLabel = label;
            m_note = note;
            m_timestamp = timestamp;
            m_timecode = timecode;
        }


        #endregion

        public int ID
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public string Note
        {
            get { return m_note; }
            set { m_note = value; }
        }

        public string Timestamp
        {
            get { return m_timestamp; }
            set { m_timestamp = value; }
        }

        public string TimecodeMarker
        {
            get { return m_timecode; }
            set { m_timecode = value; }
        }

        /// <summary>
        /// Backs onto m_useOverrideLabel and pairs with OverrideLabel, in the same way
        /// UseOverrideColor pairs with OverrideColorId.
        /// </summary>
        public bool UserOverrideLabel
        {
            get { return m_useOverrideLabel; }
            set { m_useOverrideLabel = value; }
        }


        public string OverrideLabel
        {
            get { return m_overrideLabel; }
            set { m_overrideLabel = value; }
        }

        public bool UseOverrideColor
        {
            get { return m_useOverrideColor; }
            set { m_useOverrideColor = value; }
        }

        public int OverrideColorId
        {
            get { return m_overrideColorId; }
            set { m_overrideColorId = value;}
        }
 
        public ProjectNoteStatus Status
        {
            get { return m_status; }
            set { m_status = value; }
        }
    }
}
