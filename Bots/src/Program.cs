/*
 * With no arguments it opens the Form1 control panel; otherwise it takes three bot numbers, its
 * own first, and a host:port address, picks a role and starts a Leader or a Guard on that server.
 */
using RidR;
using RidR.Protocol;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;

namespace Bots
{
    class Program
    {
        public static string TeamName = "1234567";

        static void Main(string[] args)
        {
            //Zonder argumenten: het bedieningspaneel
            if (args.Length == 0)
            {
                Application.Run(new Form1());
                return;
            }

            //Start de bots
            int[] bots = new int[3];
            for (int i = 0; i < 3; i++) bots[i] = int.Parse(args[i]);
            string[] adress = args[3].Split(new char[] { ':' });

            //Kies een rol en start
            TeamRole role;
            // Its own number above both others leads, above just one is Guard1, else Guard2: 15302
            // 15301 15303 gives Guard1.
            if (bots[0] > bots[1] && bots[0] > bots[2]) role = TeamRole.Leader; 
            else if (bots[0] > bots[1] || bots[0] > bots[2]) role = TeamRole.Guard1;
            else role = TeamRole.Guard2;

            // The three bots of a team see the same largest number, so they share this name.
            TeamName += bots.Max().ToString();
            if (role == TeamRole.Leader)
                new Leader(bots, role, adress[0], int.Parse(adress[1]));
            else
                new Guard(bots, role, adress[0], int.Parse(adress[1]));
        }
    }
}
