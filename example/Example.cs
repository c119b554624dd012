/*
 * Opens the lens on the port given as the first argument, prints its name, version and status,
 * reads the focus and iris ranges and moves each to two positions, then sends one raw command and
 * closes the port.
 */
namespace syvaVo
{
    // Drives the lens on the port named by the one argument: COM3 on Windows, /dev/ttyUSB0 on Linux.
    public class Example
    {
        public static void Main(string[] args)
        {
            Lens.setPORTName(args[0]);
            // Any result other than 1 means the port did not open, so the program ends without
            // printing anything.
            if (Lens.initPORT() != 1)
                return;
            System.Console.WriteLine("Lens: " + Lens.get_lens_name());
            System.Console.WriteLine("Version: " + Lens.get_version());
            System.Console.Write(Lens.get_LensStatus());

            Lens.initFocus();
            System.Console.WriteLine("Focus " + Lens.getFocusNear() + " to " + Lens.getFocusFar() + ", at " + Lens.getCurrentFocus());
            foreach (int focus in new int[] { 250, 700 })
            {
                Lens.setFocusAbsolute(focus);
                System.Console.WriteLine("Focus moved to " + focus + ", at " + Lens.getCurrentFocus());
            }

            Lens.initIris();
            System.Console.WriteLine("Iris " + Lens.getIrisMinClosed() + " to " + Lens.getIrisMaxOpen() + ", at " + Lens.getCurrentIris());
            foreach (double iris in new double[] { 4.0, 8.0 })
            {
                Lens.setirisAbsolute(iris);
                System.Console.WriteLine("Iris moved to " + iris + ", at " + Lens.getCurrentIris());
            }

            // The newline ends the command, since the controller reads one command a line.
            Lens.port_Write("vr\n");
            System.Console.Write("Raw reply to vr: " + Lens.port_Read());
            Lens.port_Close();
        }
    }
}
