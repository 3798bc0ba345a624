/*
 * Drives the leader bot. Each gameStep finds its own robot, asks the guards for help when hit,
 * records captures and retargets, switches the guards between ATTACK and DEFEND by counting nearby
 * enemies, and sends one move. Guard messages go through a concurrent queue: schrijfQueue enqueues
 * and pulses, and a background thread started in the constructor waits, dequeues and writes each
 * message to both guards. A capture removes that crystal's grid from CalculateMaps.maps and turns
 * its tile to Floor, under the same lock RouteCalc uses. If the bot keeps landing on the same
 * tile, it makes five random moves instead of its planned step.
 */
using RidR;
using RidR.Protocol;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace Bots
{
    class Leader : Bot
    {
        /// <summary>
        /// Connections to the two guards on localhost; a slot stays null when its connection fails.
        /// </summary>
        private Client[] guards = new Client[2];
        private string capturedcrys = "";
        /// <summary>
        /// Random moves still to make; while it is nonzero, no new burst starts.
        /// </summary>
        private int randomMoves = 0;
        ConcurrentQueue<string> queue;
        /// <summary>
        /// Recent own positions, at most 11, used to notice when the bot is stuck.
        /// </summary>
        List<Position> afgelopenPosities;

        public Leader(int[] bots, TeamRole role, string ipAdres, int poort)
            : base(bots, role, ipAdres, poort)
        {
            afgelopenPosities = new List<Position>();
            verbondenMetLeader = true;
            // Each guard is connected in its own try, so one failed connection does not stop the
            // other.
            try
            {
                //Verbind met beide andere bots
                guards[0] = new Client(new TcpClient("localhost", bots[1]));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            try
            {
                guards[1] = new Client(new TcpClient("localhost", bots[2]));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            if (guards[0] != null)
                guards[0].Send("COMMAND ATTACK");
            if (guards[1] != null)
                guards[1].Send("COMMAND ATTACK");

            queue = new ConcurrentQueue<string>();
            // The reader thread runs until setup.setWin becomes true.
            new Thread(leesQueue).Start();
        }

        private void leesQueue()
        {
            while (!setup.setWin)
            {
                Monitor.Enter(queue);
                while (queue.IsEmpty)
                {
                    // Wait releases the lock until schrijfQueue pulses, and the emptiness check
                    // then runs again.
                    Monitor.Wait(queue);
                }//Queue wordt elke iteratie leeggemaakt
                Monitor.Exit(queue);
                string bericht;
                // Only this thread dequeues, so after the wait at least one message is waiting for
                // TryDequeue.
                queue.TryDequeue(out bericht);
                // The same message goes to both guards; a failure on one is caught in verstuur and
                // does not skip the other.
                verstuur(bericht, 0);
                verstuur(bericht, 1);
            }
        }

        private void schrijfQueue(string s)
        {
            Monitor.Enter(queue);
            queue.Enqueue(s);
            Monitor.PulseAll(queue);
            Monitor.Exit(queue);
        }

        private void verstuur(string msg, int doel)
        {
            try
            {
                // A null guard slot also throws here and is reported as a lost connection.
                guards[doel].Send(msg);
            }
            catch
            {
                Console.WriteLine("Verbinding met guard " + doel + " verbroken.");
            }
        }

        protected override void gameStep(GameState gameState)
        {
            //Zoek mezelf in de robotlijst
            RobotInfo self = new RobotInfo();
            if (DebugModus)
                Console.WriteLine("Robots in zicht:");
            foreach (RobotInfo i in gameState.Robots)
            {
                if (DebugModus)
                    Console.Write(" " + i.BotCode);
                // If the own code is not in the list, self stays a default RobotInfo.
                if (i.BotCode == robotCode)
                    self = i;
            }
            if (DebugModus)
                Console.WriteLine(".");

            //Check of ik geraakt ben
            if (gameState.TimeOut > 0)
            {
                if (DebugModus)
                    Console.WriteLine("Ik ben geraakt! Help! Nog " + gameState.TimeOut + " ms over.");
                // Only lasers whose start and end X both equal the own X are checked, and the own
                // Y must lie between their Y ends in either direction; at (4,7), a laser from
                // (4,9) to (4,2) matches and HELP (4,9) is queued.
                foreach (LaserRange laser in gameState.Lasers)
                {
                    if (laser.StartPoint.X == self.Position.X && laser.EndPoint.X == self.Position.X)
                    {
                        if ((laser.StartPoint.Y >= self.Position.Y && laser.EndPoint.Y <= self.Position.Y)
                            || (laser.StartPoint.Y <= self.Position.Y && laser.EndPoint.Y >= self.Position.Y))
                        {
                            Console.WriteLine("NEW TARGET: " + laser.StartPoint.ToString());
                            schrijfQueue("HELP " + laser.StartPoint);
                        }
                    }
                }
                // The bot sleeps through its hit timeout before choosing a move.
                Thread.Sleep(gameState.TimeOut);
            }
            else
            {
                // Every step without a hit queues NOHELP with the current target.
                schrijfQueue("NOHELP " + target);
            }

            //Check of er iets gecaptured is
            foreach (ScoreEvent scoreEvent in gameState.Scores)
            {
                if (scoreEvent.TeamId == setup.TeamNumber && scoreEvent.Position == target)
                {
                    capturedcrys += " (" + scoreEvent.Position.X + "," + scoreEvent.Position.Y + ") ";
                    lock (CalculateMaps.maps)
                    {
                        Console.WriteLine("Captured crystal at: " + scoreEvent.Position.ToString());
                        CalculateMaps.maps.Remove(scoreEvent.Position);
                        // The tile becomes Floor so GetFirstCrystal no longer picks it, while
                        // isValidPos still treats it as walkable.
                        setup.Map[target.X, target.Y] = TileType.Floor;
                    }
                    target = CalculateMaps.GetFirstCrystal(self.Position);
                    // (-1,-1) means no crystals are left, so the bot heads back to its start
                    // position.
                    if (target.X == -1 && target.Y == -1)
                    {
                        target = setup.startpositie;
                        Console.WriteLine("Returning to base.");
                    }
                    Console.WriteLine("NEW TARGET: " + target.ToString());
                    schrijfQueue("TARGET " + target);

                    // command records whether the guards were last told ATTACK (true) or DEFEND
                    // (false).
                    command = true;
                    schrijfQueue("COMMAND ATTACK");
                }
                else if (scoreEvent.TeamId == setup.TeamNumber && scoreEvent.Position != target)
                {
                    capturedcrys += " (" + scoreEvent.Position.X + "," + scoreEvent.Position.Y + ") ";
                    // A capture away from the target only clears that crystal's grid and tile; the
                    // target is kept.
                    lock (CalculateMaps.maps)
                    {
                        Console.WriteLine("Captured crystal at: " + scoreEvent.Position.ToString());
                        CalculateMaps.maps.Remove(scoreEvent.Position);
                        setup.Map[scoreEvent.Position.X, scoreEvent.Position.Y] = TileType.Floor;
                    }
                }
                else if (scoreEvent.TeamId == setup.TeamNumber)
                {
                    capturedcrys += " WEIRD(" + scoreEvent.Position.X + "," + scoreEvent.Position.Y + ") ";
                }
            }

            //Kijk naar omstanden en stel gedrag bij indien nodig
            int enemies = 0;
            // An enemy is a robot from another team within Manhattan distance below 20.
            foreach (RobotInfo info in gameState.Robots)
                if (info.Team != setup.TeamNumber && Position.ManhattenDistance(info.Position, self.Position) < 20)
                    enemies++;
            // DEFEND needs at least two nearby enemies, a distance below 10 to the target, and
            // guards that are attacking; with two or more enemies but far from the target nothing
            // is sent, and with at most one enemy a DEFEND state flips back to ATTACK.
            if (enemies > 1)
            {
                if (Position.ManhattenDistance(self.Position, target) < 10 && command)
                {
                    command = false;
                    Console.WriteLine("DEFEND");
                    schrijfQueue("COMMAND DEFEND");
                }
            }
            else if (!command)
            {
                command = true;
                Console.WriteLine("ATTACK");
                schrijfQueue("COMMAND ATTACK");
            }

            // Removing before adding keeps at most 11 entries.
            if (afgelopenPosities.Count > 10)
                afgelopenPosities.RemoveAt(0);
            afgelopenPosities.Add(self.Position);
            int teller = 0;
            afgelopenPosities.TrimExcess();
            // teller counts the entries equal to the oldest one, that entry included; six stored
            // positions that are all (3,3) give 6.
            for (int i = 0; i < afgelopenPosities.Count; i++)
            {
                if (afgelopenPosities[0] == afgelopenPosities[i])
                {
                    teller++;
                }
            }


            //God mode
            if (teller > 5 && randomMoves == 0)
            {
                if (DebugModus)
                    Console.WriteLine("Tevaak tegen iemand aangekomen, ik ga een random move uitvoeren.");
                randomMoves = 5;
            }

            if (randomMoves > 0)
            {
                Random rand = new Random();
                // rand.Next(5) yields 0 to 4, cast directly to Move.
                Move move = (Move)rand.Next(5);
                if (DebugModus)
                {
                    Console.WriteLine("Mijn positie is:" + self.Position.ToString());
                    Console.WriteLine("Tevaak tegen iemand aangekomen, ik ga een random move uitvoeren.");
                    Console.WriteLine("Ik ga naar " + move.ToString());
                }
                client.Send(ClientProtocolHelper.FormatMoveCommand(move, gameState.MoveCode));
                randomMoves -= 1;
            }
            else
            {
                if (DebugModus)
                {
                    Console.WriteLine("Ik ga naar " + ClientProtocolHelper.FormatMoveCommand(stapPositie(gameState), gameState.MoveCode));
                    Console.WriteLine("Mijn positie is:" + self.Position.ToString());
                    Console.WriteLine("Target: " + target.ToString());
                    Console.WriteLine("Mijn startpositie:" + setup.startpositie.ToString());
                    Console.WriteLine("Gecapturede crystals zijn: " + capturedcrys);
                }
                // Otherwise the step from stapPositie is formatted with this state's MoveCode and
                // sent.
                client.Send(ClientProtocolHelper.FormatMoveCommand(stapPositie(gameState), gameState.MoveCode));
            }
        }
    }
}
