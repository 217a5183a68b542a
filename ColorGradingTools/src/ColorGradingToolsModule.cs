using System;
using System.Collections.Generic;
using System.Collections;
using CalsaVel.Vegas;

namespace ColorGradingTools {
    public class ColorGradingToolsModule : ICustomCommandModule {
        protected Vegas myVegas;
        
        public void InitializeModule(Vegas vegas)
        {
            myVegas = vegas;
        }

        public ICollection GetCustomCommands() {
            myViewCommand.DisplayName = "ColorGradingTools";
            myViewCommand.Invoked += new EventHandler(HandleInvoked);
            myViewCommand.MenuPopup += new EventHandler(HandleMenuPopup);
            
            myViewCommand.CanAddToToolbar = false;
            myViewCommand.CanAddToMenu = false;
            myViewCommand.CanAddToKeybindings = false;

            return new CustomCommand [] { myViewCommand };
        }

        private void HandleInvoked(object sender, EventArgs args)
        {
            // The panel is looked up by its instance name (the view's title). A new view is created
            // and loaded only when none is found, so repeated invocations bring back the one
            // existing panel.
            if( !myVegas.ActivateDockView(Vegas.LRZ("ColorGradingTools.Title")) )
            {
                ColorGradingToolsView view = new ColorGradingToolsView();
                myVegas.LoadDockView(view);
            }
        }

        private void HandleMenuPopup(object sender, EventArgs args)
        {
            // The menu check mark follows whether the panel is currently loaded, and it is
            // refreshed each time the menu opens.
            myViewCommand.Checked = myVegas.FindDockView(Vegas.LRZ("ColorGradingTools.Title"));
        }

        private CustomCommand myViewCommand = new CustomCommand(CommandCategory.View, "ColorGradingToolsCommand");
    }
}
