/*
 * Lens drives a device on a serial port by sending short text commands ending in newline and, for
 * queries, blocking on ReadLine for the reply. Callers set the port name, call initPORT, then
 * initFocus and initIris, which fill the shared static limit fields that the later getters and
 * setters use. Focus positions are shifted by the device's offset so the near limit is 0.
 */
namespace syvaVo
{
    public class  Lens 
    {
        /// <summary>
        /// Must be set through setPORTName before initPORT, which builds the port from it.
        /// </summary>
        public static string myPORTname = "";
        public static System.IO.Ports.SerialPort mySerialPORT = null;

        public static int     BAUD = 57600;
        public static string  DATA_RECEIVED = "";
        /// <summary>
        /// Set only by initPORT on a successful Open and cleared by port_Close, so a second
        /// initPORT while open keeps the existing port.
        /// </summary>
        public static bool    PORTOPEN = false;
        public static string newline = "\n";
        public static int     delay = 200;
        public static int     MIN_FOCUS = 0;
        public static int     MAX_FOCUS = 0;
        /// <summary>
        /// First field of the "lf" reply, subtracted from every raw focus position read back.
        /// </summary>
        public static int     FOCUS_OFFSET = 0;
        public static int     CURRENT_FOCUS = 0;
        public static int MIN_IRIS_CLOSED = 0;
        public static int MAX_IRIS_OPEN = 0;
        public static int CURRENT_IRIS = 0;
        public Lens()
        {
        }

        public static void setPORTName(string name)
        {
            myPORTname = name;
        }

        public static void port_Close()
        {
            if (PORTOPEN)
                mySerialPORT.Close();
            PORTOPEN = false;
        }

        public static int initPORT()
        {
            if (!PORTOPEN)
            {
                // 8 data bits, no parity and one stop bit at BAUD; a new port object is created
                // only when none is open.
                mySerialPORT = new System.IO.Ports.SerialPort(myPORTname, BAUD, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
                mySerialPORT.DtrEnable = false;
                // Other exceptions from Open, or this one with a null Source, reach the caller
                // with PORTOPEN still false.
                try
                {
                    mySerialPORT.Open();
                }
                catch (System.UnauthorizedAccessException ex)
                when (ex.Source != null)
                {
                    System.Windows.Forms.MessageBox.Show("Port In Use, Close Port and try again");
                    PORTOPEN = false;
                    return -1;
                }
                PORTOPEN = true;
            }
            return 1;
        }

        // get info and set min\max between program and lens
        public static void initFocus()
        {
            // Emptying the buffers first makes ReadLine return the reply to this command rather
            // than leftover input.
            clearBuffer();
            write_Lens("lf" + newline);
            DATA_RECEIVED = mySerialPORT.ReadLine();

            // The reply is read as at least three comma-separated integers: offset, raw far limit,
            // raw current position.
            string[] temp = DATA_RECEIVED.Split(',');  

            FOCUS_OFFSET = int.Parse(temp[0]);               
            MIN_FOCUS    = 0;
            // Both branches compute raw minus offset; with offset -100, raw far 900 and raw
            // current 400, MAX_FOCUS is 1000 and CURRENT_FOCUS is 500.
            if (FOCUS_OFFSET < 0 )
            {
                MAX_FOCUS = int.Parse(temp[1]) + (-FOCUS_OFFSET); // real limits            
                CURRENT_FOCUS = int.Parse(temp[2]) + (-FOCUS_OFFSET); // offset
            }
            else
            {
                MAX_FOCUS = int.Parse(temp[1]) - FOCUS_OFFSET;            
                CURRENT_FOCUS = int.Parse(temp[2]) - FOCUS_OFFSET; // offset
            }
        }


        // Command : ad <CR>
        public static void initIris()
        {
            clearBuffer();
            write_Lens("ad" + newline);
            DATA_RECEIVED = mySerialPORT.ReadLine();
            // The "ad" reply holds closed limit, open limit and current position, in tenths.
            string[] temp = DATA_RECEIVED.Split(',');
            MIN_IRIS_CLOSED = int.Parse(temp[0]) ;
            MAX_IRIS_OPEN = int.Parse(temp[1]) ;
        }

        public static double getIrisMinClosed()
        {
            // Values are stored in tenths, so a stored 28 returns 2.8.
            return ((double)MIN_IRIS_CLOSED / 10);
        }
        public static double getIrisMaxOpen()
        {
            return ((double)MAX_IRIS_OPEN/10);
        }
        public static double getCurrentIris()
        {
            write_Lens("ad" + newline);
            DATA_RECEIVED = mySerialPORT.ReadLine();
            string[] temp = DATA_RECEIVED.Split(',');
            // Uses the third field of the same "ad" reply that initIris parses.
            CURRENT_IRIS = int.Parse(temp[2]);
            return CURRENT_IRIS / 10.0;
        }
        public static int getFocusFar()
        {
            return MAX_FOCUS;
        }
        public static int getFocusNear()
        {
            return MIN_FOCUS;
        }

        /// <summary>
        /// Needs an open port; it discards pending input and output.
        /// </summary>
        public static void clearBuffer()
        {
            DATA_RECEIVED = "";
            mySerialPORT.DiscardInBuffer();
            mySerialPORT.DiscardOutBuffer();
        }

        public static string get_version()
        {
            write_Lens("vr" + newline);
            DATA_RECEIVED = mySerialPORT.ReadLine();
            return DATA_RECEIVED;
        }







        public static void setirisAbsolute(double diris)
        {
            // The cast truncates toward zero, so 2.75 becomes 27.
            int iris = (int)(diris*10);

            // Clamped to the limits from initIris; before initIris both are 0, so every request
            // sends 0.
            if (iris > MAX_IRIS_OPEN)             iris = MAX_IRIS_OPEN;            
            if (iris < MIN_IRIS_CLOSED)            iris = MIN_IRIS_CLOSED;

            write_Lens("ms " + iris.ToString() + newline);
        }

        public static void setFocusAbsolute(int focus)
        {
            write_Lens("fa " + focus.ToString() + newline);
        }

        public static string get_lens_name()
        {
            write_Lens("ln" + newline);
            DATA_RECEIVED = mySerialPORT.ReadLine();
            return DATA_RECEIVED;
        }
        /// <summary>
        /// Only writes; callers that expect a reply read it themselves.
        /// </summary>
        private static void write_Lens(string command)
        {
            mySerialPORT.Write(command);
        }

        public static int getCurrentFocus()
        {
            write_Lens("lf" + newline);
            DATA_RECEIVED = mySerialPORT.ReadLine();
            string[] temp = DATA_RECEIVED.Split(',');
            // Same offset rule as initFocus, so results match MAX_FOCUS and MIN_FOCUS.
            if (FOCUS_OFFSET < 0)
            {       
                CURRENT_FOCUS = int.Parse(temp[2]) + (-FOCUS_OFFSET); // offset
            }
            else
            {              
                CURRENT_FOCUS = int.Parse(temp[2]) - FOCUS_OFFSET; // offset
            }

            return CURRENT_FOCUS;
        }


        public static string get_LensStatus()
        {
            string all = "";
            clearBuffer();
            mySerialPORT.Write("ls" + newline);
            // The "ls" reply is read as exactly ten lines; each ReadLine blocks until a line
            // arrives or the port's ReadTimeout expires.
            all += mySerialPORT.ReadLine() + newline;
            all += mySerialPORT.ReadLine() + newline;//Lens Name
            all += mySerialPORT.ReadLine() + newline;
            all += mySerialPORT.ReadLine() + newline;//Focus Range [Near / far]
            all += mySerialPORT.ReadLine() + newline;//Zoom Range [Close / Far]
            all += mySerialPORT.ReadLine() + newline;//Zoom Position [Count / Range]
            all += mySerialPORT.ReadLine() + newline;//Iris Range [open / closed]
            all += mySerialPORT.ReadLine() + newline;//Zoom Direction Reversed [0 / 1]
            all += mySerialPORT.ReadLine() + newline;//Focus Direction Reversed [0 / 1]
            all += mySerialPORT.ReadLine() + newline;//Iris Direction Reversed [0 / 1]
            return all;
        }

        public static void port_Write(string data)
        {
            mySerialPORT.Write(data);
        }

        public static string port_Read()
        {
            // Waits delay milliseconds, 200 by default, then returns whatever has arrived, which
            // may be partial or empty.
            System.Threading.Thread.Sleep(delay);
            DATA_RECEIVED = mySerialPORT.ReadExisting();
            return DATA_RECEIVED;
        }


    }
}
