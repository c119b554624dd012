// Stand-in for the lens controller, a device that is not here: it reads commands from standard
// input, one a line, and answers on standard output, so socat can join it to a pseudo-terminal.
// First argument: the focus offset (-100 when none).
namespace syvaVo
{
    public class LensController
    {
        public static int FOCUS_OFFSET = -100;
        public static int FOCUS_MAX = 900;
        public static int focus = 400;
        public static int IRIS_CLOSED = 28;
        public static int IRIS_OPEN = 220;
        public static int iris = 56;

        public static void Main(string[] args)
        {
            if (args.Length > 0)
                FOCUS_OFFSET = int.Parse(args[0]);
            string line;
            while ((line = System.Console.ReadLine()) != null)
            {
                string reply = answer(line.Trim());
                if (reply != null)
                    System.Console.Out.Write(reply + "\n");
            }
        }

        public static string answer(string command)
        {
            string[] part = command.Split(' ');
            int value = 0;
            if (part.Length > 2 || (part.Length == 2 && !int.TryParse(part[1], out value)))
                return "ER " + command;
            switch (part[0] + (part.Length == 2 ? " N" : ""))
            {
                case "lf":
                    return FOCUS_OFFSET + "," + FOCUS_MAX + "," + focus;
                case "fa N":
                    focus = FOCUS_OFFSET + value;
                    return null;
                case "ad":
                    return IRIS_CLOSED + "," + IRIS_OPEN + "," + iris;
                case "ms N":
                    iris = value;
                    return null;
                case "ln":
                    return "Stand-in lens";
                case "vr":
                    return "LensController stand-in 1.0";
                case "ls":
                    return "Lens status\n" + answer("ln") + "\n" + answer("vr") + "\n"
                        + FOCUS_OFFSET + "," + FOCUS_MAX + "\n0,0\n0,0\n"
                        + IRIS_OPEN + "," + IRIS_CLOSED + "\n0\n0\n0";
            }
            return "ER " + command;
        }
    }
}
