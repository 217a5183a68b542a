using System;
using System.Collections.Generic;


namespace CalsaVel.Vegas.ProjectNotes
{
    /// <summary>
    /// Class that represents a list of project notes that are stored in a Vegas project.
    /// </summary>
    [Serializable]
    public class ProjectNotesList
    {
        public static Guid ProjectNotesListGUID = new Guid("4967edfe-af93-4362-8a16-de5481da998e");
        private List<ProjectNoteItem> m_noteList;
        private bool m_hideResolvedNotes;
        private bool m_reviewMode;

        /// <summary>
        /// The constructor initializes the note list.
        /// </summary>
        public ProjectNotesList()
        {
            // The list starts empty. Only the NoteList setter can replace it, and that setter also
            // accepts null.
            m_noteList = new List<ProjectNoteItem>();
        }

        /// <summary>
        /// Adds a new note to the list.
        /// </summary>
        public void AddNote(int id, string timestamp, string note, string timecode, int colorID = 0, string label = "")
        {
            m_noteList.Add(new ProjectNoteItem(id, timestamp, note, timecode, colorID, label));
        }

        /// <summary>
        /// Delete a note from the list.
        /// </summary>
        public void DeleteNote(int id)
        {
            // An id that no note has leaves the list unchanged.
            foreach (ProjectNoteItem note in m_noteList)
            { 
                if (note.ID == id) 
                {
                    m_noteList.Remove(note);
                    // Returning straight after Remove stops the foreach from moving on over a
                    // changed list, which would throw. As a result only the first note with a
                    // matching id is removed.
                    return;
                }
            }                
        }

        /// <summary>
        /// Clear the note list.
        /// </summary>
        public void Clear() { m_noteList.Clear(); }


        /// <summary>
        /// Getter and setter for the list of notes.
        /// </summary>
        public List<ProjectNoteItem> NoteList { get { return m_noteList; } set { m_noteList=value; } }

        /// <summary>
        /// Both settings start as false and are kept alongside the notes.
        /// </summary>
        public bool HideResolvedNotes { get { return m_hideResolvedNotes; } set { m_hideResolvedNotes=value; } }

        public bool ReviewMode { get { return m_reviewMode; } set { m_reviewMode = value; } }
    }
}
