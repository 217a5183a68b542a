using System;
using System.Collections;

namespace CalsaVel.Vegas.ProjectNotes
{
    /// <summary>
    /// Registers one View command that opens the project notes pane in a dock view, or brings it to the
    /// front when it is already open. The pane is created only when the command runs.
    /// </summary>
    public class ProjectNotesModule : ICustomCommandModule
    {
        private Vegas myVegas;
        private CustomCommand myViewCommand = new CustomCommand(CommandCategory.View, "ProjectNotesCommand");

        public void InitializeModule(Vegas vegas)
        {
            myVegas = vegas;
        }

        public ICollection GetCustomCommands()
        {
            myViewCommand.DisplayName = "ProjectNotes";
            myViewCommand.Invoked += HandleInvoked;
            return new CustomCommand[] { myViewCommand };
        }

        private void HandleInvoked(object sender, EventArgs args)
        {
            string title = Vegas.LRZ("ProjectNotes.Title");
            if (!myVegas.ActivateDockView(title))
            {
                DockableControlWPF view = new DockableControlWPF(title);
                view.SetWPFChild(new ProjectNotes(myVegas));
                myVegas.LoadDockView(view);
            }
        }
    }
}
