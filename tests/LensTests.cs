using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace syvaVo
{
    // Each test joins a fresh pseudo-terminal to the stand-in lens controller with socat.
    public class LensTests : System.IDisposable
    {
        private Process socat;

        private void open(int offset)
        {
            // A new name for each test keeps the links of different tests apart.
            string link = Path.Combine(Path.GetTempPath(), "lens" + System.Guid.NewGuid().ToString("N"));
            string exe = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "LensController.exe");
            socat = Process.Start(new ProcessStartInfo("socat", "PTY,link=" + link + ",rawer \"EXEC:mono " + exe + " " + offset + "\"") { UseShellExecute = false });
            // socat creates the link only after it starts, so the test waits for it before opening
            // the port.
            while (!File.Exists(link))
                Thread.Sleep(20);
            Lens.setPORTName(link);
            Assert.Equal(1, Lens.initPORT());
        }

        public void Dispose()
        {
            Lens.port_Close();
            socat.Kill();
            socat.WaitForExit();
        }

        [Fact]
        public void OpensAndClosesThePort()
        {
            open(-100);
            // The reference is kept so the reopen below can be checked to return the same object.
            System.IO.Ports.SerialPort port = Lens.mySerialPORT;
            Assert.True(port.IsOpen);
            // Opening again keeps the same port, and closing twice is harmless.
            Assert.Equal(1, Lens.initPORT());
            Assert.Same(port, Lens.mySerialPORT);
            Lens.port_Close();
            Lens.port_Close();
            Assert.False(Lens.PORTOPEN);
            Assert.False(port.IsOpen);
        }

        [Theory]
        [InlineData(-100, 1000, 500)]
        [InlineData(50, 850, 350)]
        public void ReadsTheFocusRangeRebasedByTheOffset(int offset, int far, int current)
        {
            open(offset);
            Lens.initFocus();
            Assert.Equal(0, Lens.getFocusNear());
            Assert.Equal(far, Lens.getFocusFar());
            Assert.Equal(current, Lens.getCurrentFocus());
        }

        [Fact]
        public void MovesTheFocus()
        {
            open(50);
            Lens.initFocus();
            Lens.setFocusAbsolute(250);
            Assert.Equal(250, Lens.getCurrentFocus());
            Lens.setFocusAbsolute(700);
            Assert.Equal(700, Lens.getCurrentFocus());
        }

        [Fact]
        public void ReadsTheIrisRange()
        {
            open(-100);
            Lens.initIris();
            Assert.Equal(2.8, Lens.getIrisMinClosed());
            Assert.Equal(22.0, Lens.getIrisMaxOpen());
            Assert.Equal(5.6, Lens.getCurrentIris());
        }

        [Fact]
        public void MovesTheIris()
        {
            open(-100);
            Lens.initIris();
            Lens.setirisAbsolute(4.0);
            Assert.Equal(4.0, Lens.getCurrentIris());
            Lens.setirisAbsolute(11.5);
            Assert.Equal(11.5, Lens.getCurrentIris());
        }

        [Fact]
        public void SetsAnIrisBeyondEitherEndToThatEnd()
        {
            open(-100);
            Lens.initFocus();
            Lens.initIris();
            // 40.0 lies beyond the 22.0 end and 1.4 below 2.8, so each is expected to land on the
            // nearer end.
            Lens.setirisAbsolute(40.0);
            Assert.Equal(22.0, Lens.getCurrentIris());
            Lens.setirisAbsolute(1.4);
            Assert.Equal(2.8, Lens.getCurrentIris());
        }

        [Fact]
        public void IdentifiesTheLens()
        {
            open(-100);
            Assert.Equal("Stand-in lens", Lens.get_lens_name());
            Assert.Equal("LensController stand-in 1.0", Lens.get_version());
        }

        [Fact]
        public void ReadsAllTenStatusLines()
        {
            open(-100);
            string[] lines = Lens.get_LensStatus().Split('\n');
            // The ten lines end in a newline, so splitting yields an eleventh, empty string.
            Assert.Equal(11, lines.Length);
            Assert.Equal("Stand-in lens", lines[1]);
            Assert.Equal("-100,900", lines[3]);
            Assert.Equal("220,28", lines[6]);
            Assert.Equal("0", lines[9]);
            // Reading the version right after the status shows that the whole status reply was
            // consumed.
            Assert.Equal("LensController stand-in 1.0", Lens.get_version());
        }

        [Fact]
        public void SendsARawCommandAndReadsTheRawReply()
        {
            open(-100);
            Lens.get_version();
            Lens.port_Write("ln\n");
            Assert.Equal("Stand-in lens\n", Lens.port_Read());
            Lens.port_Write("zz\n");
            Assert.Equal("ER zz\n", Lens.port_Read());
        }
    }
}
