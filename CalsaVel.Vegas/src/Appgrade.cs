using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Design;
using System.Reflection.Emit;
using System.Windows.Forms;
using System.Media;

namespace CalsaVel.Vegas
{
   /// <summary>
   /// Application differentiation utilities.
   /// </summary>
   public static class Appgrade
   {
      /// <summary>
      /// Determines whether the application is Vegas Pro.
      /// </summary>
      /// <returns></returns>
      public static bool IsVegasPro()
      {
         // This build always reports Vegas Pro, so code branching on the edition only ever takes
         // the Pro path.
         return true;
      }

      /// <summary>
      /// Determines whether the application is Vegas Movie Studio.
      /// </summary>
      /// <returns></returns>
      public static bool IsMovieStudio()
      {
         // Always false, so IsVegasPro and IsMovieStudio never both hold.
         return false;
      }

      public static bool IsVMSPE()
      {
         return false;
      }

      /// <summary>
      /// Gets whether loading or saving a project with a rotated output video resolution is permitted
      /// in this version of the product.
      /// </summary>
      public static bool AllowProjectRotation
      {
         get
         {
            // Both feature gates are hard-wired on, so rotated projects and multichannel audio are
            // never refused here.
            return true;
         }
      }

      /// <summary>
      /// Gets whether multichannel audio such as 5.1 surround is permitted
      /// in this version of the product.
      /// </summary>
      public static bool AllowMultichannelAudio
      {
         get
         {
            return true;
         }
      }
   }
}
