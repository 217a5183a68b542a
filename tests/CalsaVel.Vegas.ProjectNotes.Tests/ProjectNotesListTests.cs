/*
 * Checks that a ProjectNotesList keeps its flags and every note field through BinaryFormatter, and
 * how deleting by id and clearing change the list. Each note is added with an id, a timestamp,
 * text and a timecode, plus an optional colour id and label. AddNote appends, so NoteList keeps
 * the order of insertion and can hold two notes with the same id.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using CalsaVel.Vegas.ProjectNotes;
using Xunit;

namespace CalsaVel.Vegas.ProjectNotes.Tests
{
    /// <summary>The notes as the project stores them.</summary>
    public class ProjectNotesListTests
    {
        [Fact]
        public void NotesAreKeptWithTheProjectThroughSerialization()
        {
            ProjectNotesList list = new ProjectNotesList();
            list.AddNote(1, "10:00", "Fix the fade", "00:00:05;00", 3, "Audio");
            // Without the optional arguments, the label reads back as an empty string and the
            // status starts as active.
            list.AddNote(2, "10:05", "Colour too warm", "00:01:00;00");
            list.NoteList[1].Status = ProjectNoteStatus.PNS_RESOLVED;
            list.NoteList[0].UseOverrideColor = true;
            list.HideResolvedNotes = true;

            ProjectNotesList copy;
            using (MemoryStream ms = new MemoryStream())
            {
                // A second formatter reads from position 0, so only the serialized bytes link the
                // copy to the original.
                new BinaryFormatter().Serialize(ms, list);
                ms.Position = 0;
                copy = (ProjectNotesList)new BinaryFormatter().Deserialize(ms);
            }

            Assert.True(copy.HideResolvedNotes);
            Assert.False(copy.ReviewMode);
            Assert.Equal(new[] { 1, 2 }, copy.NoteList.Select(n => n.ID));
            ProjectNoteItem first = copy.NoteList[0];
            Assert.Equal(new object[] { "10:00", "Fix the fade", "00:00:05;00", 3, "Audio", true, false },
                         new object[] { first.Timestamp, first.Note, first.TimecodeMarker, first.OverrideColorId, first.OverrideLabel, first.UseOverrideColor, first.UserOverrideLabel });
            Assert.Equal(ProjectNoteStatus.PNS_RESOLVED, copy.NoteList[1].Status);
            Assert.Equal(ProjectNoteStatus.PNS_ACTIVE, copy.NoteList[0].Status);
            Assert.Equal("", copy.NoteList[1].OverrideLabel);
        }

        [Fact]
        public void DeleteRemovesTheFirstNoteOfTheIdOnly()
        {
            ProjectNotesList list = new ProjectNotesList();
            list.AddNote(4, "", "a", "");
            list.AddNote(5, "", "b", "");
            list.AddNote(4, "", "c", "");

            // Only the first note with id 4, "a", is removed and the later "c" stays; deleting an
            // id that is not present changes nothing.
            list.DeleteNote(4);
            Assert.Equal(new[] { "b", "c" }, list.NoteList.Select(n => n.Note));
            list.DeleteNote(9);
            Assert.Equal(2, list.NoteList.Count);
            list.Clear();
            Assert.Empty(list.NoteList);
        }
    }
}
