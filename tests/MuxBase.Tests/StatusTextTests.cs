/*
 * Checks that errors and warnings raised through CMuxBase reach the callbacks given to its
 * constructor with the status code, the file name and a text built from the status string and the
 * extra argument. It also checks that the warning callback's return value is passed back and that
 * ThrowMuxErr puts the same kind of text into the exception it throws.
 */
using System.Collections.Generic;
using MuxCommon;
using Xunit;

namespace MuxBase.Tests
{
    public class StatusTextTests
    {
        [Fact]
        public void ErrorsAndWarnings_CarryTheirStatusTexts()
        {
            var errors = new List<StatusInfo>();
            var warnings = new List<StatusInfo>();
            // The warning callback returns 7 so the test can see InternalWarning hand that value
            // back.
            var mux = new CMuxBase(e => errors.Add(e), w => { warnings.Add(w); return 7; });

            mux.SetErrorInfo(MuxStatusCode.MUX_SN_E_FS_LAYER_SIZE_OVER, "layer 0", 50f, "a.m2ts");
            int ret = mux.InternalWarning(MuxStatusCode.MUX_SN_W_DB_MAXIMUM_DATABASE_SIZE, "index.bdmv");

            Assert.Equal(MuxStatusCode.MUX_SN_E_FS_LAYER_SIZE_OVER, errors[0].StatusNum);
            // The text is the code's status string, a space, then the detail argument.
            Assert.Equal("Volume capacity exceeded. layer 0", errors[0].ResultTemplate1);
            Assert.Equal("a.m2ts", errors[0].FileName);
            Assert.Equal(7, ret);
            Assert.Equal("The database size exceed the upper limit index.bdmv", warnings[0].ResultTemplate1);
            Assert.Equal("An I/O error occurred.", MuxNotice.GetStatusString(MuxStatusCode.E_FILE));
        }

        [Fact]
        public void ThrowMuxErr_ThrowsExceptionWithFormattedText()
        {
            var ex = Assert.Throws<MuxApplicationException>(() => new MuxNotice().ThrowMuxErr(MuxStatusCode.MUX_SN_E_INV_PARAM, "bad pid"));
            Assert.Equal("An invalid argument was used. bad pid", ex.MuxErrorInfo.ResultTemplate1);
        }
    }
}
