/*
 * Holds the application entry point and the types that report pictures that could not be used. A
 * CreateSlideshowException carries a copy of a PictureError list. Each PictureError pairs a path
 * with a code, whose message is looked up as a localized resource through SlideshowModule.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Windows.Forms;
using System.Resources;

namespace CalsaVel.Vegas.Slideshow
{   
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Main only sets the Windows Forms rendering defaults and returns without showing a
            // form.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }


    }

    class CreateSlideshowException : Exception
    {
        public List<PictureError> Errors { get; set; }
        public CreateSlideshowException(List<PictureError> errors)
        {
            // Copied so that later changes to the caller's list do not alter these errors; each
            // failing path is also printed to the debug output.
            Errors = new List<PictureError>(errors);
            SlideshowDebug.Print("Errors: ");
            foreach (PictureError error in Errors)
                SlideshowDebug.Print(error.Path);
        }
    }

    class PictureError
    {
        public PictureError(string path, PictureErrorCode code)
        {
            this.Path = path;
            this.Code = code;
        }

        public string Path { get; set; }
        public PictureErrorCode Code { get; set; }
        public string Message
        {
            get
            {
                // Codes other than the two listed give an empty message.
                switch (Code)
                {
                    case PictureErrorCode.FileNotFound:
                        return LRZ("pictureNotFoundError");
                    case PictureErrorCode.CouldNotRead:
                        return LRZ("couldNotReadPictureError");
                    default:
                        return String.Empty;
                }
            }
        }

        private string LRZ(string rezID)
        {
            return SlideshowModule.LRZ(rezID);
        }
    }
}
