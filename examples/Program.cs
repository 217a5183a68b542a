// Short examples of the libraries that no built code calls; the first argument picks one:
//   Examples.exe colorize <text> <start> <length> <colour> [<alpha>]   006: colours a selection, prints the RTF
//   Examples.exe renderas [<format name>]...                         040: the host's formats and the options
//   Examples.exe desaturate <picture> <output picture>               027: a filter through the native renderer
//   Examples.exe rtf <file.rtf>                                      038: an RTF file as styled lines
//   Examples.exe remotets <output folder> <clip 1> <clip 2>          012: two clips muxed through the server
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace Examples
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : "")
            {
                case "colorize":
                    if (args.Length < 5) break;
                    Console.WriteLine(ColorizeExample.Run(args[1], int.Parse(args[2]), int.Parse(args[3]), ColorTranslator.FromHtml(args[4]),
                        args.Length > 5 ? double.Parse(args[5], CultureInfo.InvariantCulture) : 1.0));
                    return 0;
                case "renderas":
                    RenderAsExample.Run(args.Skip(1).ToArray());
                    return 0;
                case "desaturate":
                    if (args.Length < 3) break;
                    DesaturateExample.Run(args[1], args[2]);
                    return 0;
                case "rtf":
                    if (args.Length < 2) break;
                    RtfExample.Run(args[1]);
                    return 0;
                case "remotets":
                    if (args.Length < 4) break;
                    return RemoteTSExample.Run(args[1], args[2], args[3]) ? 0 : 1;
            }
            Console.Error.WriteLine("Examples.exe colorize <text> <start> <length> <colour> [<alpha>] | renderas [<format name>]... | " +
                "desaturate <picture> <output picture> | rtf <file.rtf> | remotets <output folder> <clip 1> <clip 2>");
            return 2;
        }
    }
}
