/*
 * Runs one robot's game client: it connects to the game server, does the handshake (play, team,
 * info, map, start positions), waits for map calculation and for the leader link, agrees on a
 * start position, then passes every game state to the subclass's gameStep. The constructor starts
 * startGame on its own thread, and startGame later starts a route thread and the berichten receive
 * loop. Each handshake step runs only while gelukt is still true, so the first failure skips the
 * reads that follow. kiesMove and stapPositie turn a target square into one move for subclasses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RidR;
using RidR.Protocol;
using System.Threading;
using System.Net.Sockets;

namespace Bots
{
    /// <summary>
    /// Subclasses supply gameStep. They must also set verbondenMetLeader and signal leaderConnected
    /// once their leader link is up, because startGame blocks until then.
    /// </summary>
    internal abstract class Bot
    {
        /// <summary>
        /// Guard uses bots[0] as the port it listens on for its leader.
        /// </summary>
        protected Int32[] bots;
        /// <summary>
        /// Gates the verbose console output here and in Guard.
        /// </summary>
        protected Boolean DebugModus = false;

        protected TeamRole role;
        protected Client client;
        /// <summary>
        /// Set by a subclass once its leader link exists; startGame checks it each time
        /// leaderConnected wakes it.
        /// </summary>
        protected Boolean verbondenMetLeader = false;
        /// <summary>
        /// Team names indexed by team number. berichten uses them in win and first-score messages
        /// and prints only the bare number outside 0 to 4.
        /// </summary>
        private String[] teams = new String[5] { "Atilla", "Mithridates", "Xerxes", "Sauron", "Zwartbaard" };



        /// <summary>
        /// Filled field by field by startGame from the handshake messages. Setup is a struct, so
        /// assigning it elsewhere hands over a copy.
        /// </summary>
        protected Setup setup;

        /// <summary>
        /// True means attack mode; Guard switches it from leader COMMAND and HELP messages.
        /// </summary>
        protected Boolean command = true;

        /// <summary>
        /// Both events start unsignaled. startGame waits on them in loops that recheck a flag, so a
        /// wake-up while the flag is still false just waits again.
        /// </summary>
        protected AutoResetEvent leaderConnected;
        protected AutoResetEvent mapsCalculated;

        /// <summary>
        /// The team number followed by the numeric role, e.g. team 2 with a role value of 1 gives
        /// "21". Each game state is searched for the RobotInfo whose BotCode matches it.
        /// </summary>
        public String robotCode;

        private String ipAdres;
        private Int32 poort;

        /// <summary>
        /// The square the robot heads for. It is first set from CalculateMaps, and later Guard's
        /// listener thread may rewrite it while gameStep reads it on the receive thread.
        /// </summary>
        protected Position target;

        private Dictionary<Position, Int32[,]> maps;

        /// <summary>
        /// Starts startGame as its last step, so the handshake runs while a subclass constructor
        /// body is still executing. Both events must exist before that thread starts.
        /// </summary>
        public Bot(Int32[] bots, TeamRole role, String ipAdres, Int32 poort)
        {
            leaderConnected = new AutoResetEvent(false);
            mapsCalculated = new AutoResetEvent(false);

            this.bots = bots;
            this.role = role;

            this.ipAdres = ipAdres;
            this.poort = poort;

            Console.WriteLine(role);
            Console.Title = role.ToString();
            new Thread(startGame).Start();
        }

        private void startGame()
        {
            Boolean gelukt = true;           
            // Create TcpClient
            Boolean verbonden = false;

            // Retries once a second until a TCP connection to the server opens, with no retry
            // limit.
            while (!verbonden)
            {
                try
                {
                    client = new Client(new TcpClient(ipAdres, poort));
                    verbonden = true;
                }
                catch
                {
                    Console.WriteLine("Kan geen verbinding met de server maken, retrying in 1.");
                    Thread.Sleep(1000);
                }
            }


            setup = new Setup();
            setup.Disqualified = false;


            // Send play-command to server

            String playCommand = ClientProtocolHelper.FormatPlayCommand(Program.TeamName, role);
            String[] data;
            Boolean messageValidity;
            ServerMessageType type;
            try
            {
                // Resends the play command until a valid Ack comes back. Any other reply triggers
                // another send, and an exception ends the handshake.
                while (true)
                {
                    client.Send(playCommand);

                    type = ClientProtocolHelper.GetMessageType(client.Read(), out data, out messageValidity);

                    if (messageValidity && type == ServerMessageType.Ack)
                        break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                gelukt = false;
            }

            //Haal de setup op van de server

            if (gelukt)
            {
                try
                {
                    // Reads the number of teams and this team's number. The team number feeds
                    // robotCode, the window title and the win check.
                    ClientProtocolHelper.ReadTeamCommand(client.ReadServerMessage(), out setup.NumberOfTeams, out setup.TeamNumber);

                    robotCode = setup.TeamNumber.ToString() + ((Int32)role).ToString();

                    Console.WriteLine("Botcode: " + robotCode);

                    String[] teams = new String[5] { "Atilla", "Mithridates", "Xerxes", "Sauron", "Zwartbaard" };

                    if (setup.TeamNumber < teams.Length && setup.TeamNumber > -1)
                    {
                        Console.Title = Console.Title + " " + teams[setup.TeamNumber] + " " + setup.TeamNumber;
                    }
                    else
                        Console.Title = Console.Title + " " + setup.TeamNumber;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                    gelukt = false;
                }
            }

            if (gelukt)
            {
                try
                {
                    ClientProtocolHelper.ReadInfoCommand(client.ReadServerMessage(), out setup.TimeLimit, out setup.SightRadius, out setup.LaserActive, out setup.LaserReload, out setup.StunRecovery);

                    Console.WriteLine("Info gelezen.");
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                    gelukt = false;
                }
            }

            if (gelukt)
            {
                try
                {
                    ClientProtocolHelper.ReadMapCommand(client.ReadServerMessage(), client.Stream, out setup.Map);
                    Console.WriteLine("Map gelezen.");
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                    gelukt = false;
                }
            }

            if (gelukt)
            {
                try
                {
                    ClientProtocolHelper.ReadStartPosCommand(client.ReadServerMessage(), client.Stream, out setup.Starts);
                    Console.WriteLine("Startposities ontvangen.");
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                    gelukt = false;
                }
            }

            if (gelukt)
            {

                // Hands the event and the settings to the static CalculateMaps, runs GetMaps on
                // its own thread and blocks until it reports Done.
                CalculateMaps.mapsCalculated = mapsCalculated;
                CalculateMaps.setup = setup;
                new Thread(new ThreadStart(CalculateMaps.GetMaps)).Start();
                while (!CalculateMaps.Done)
                {
                    mapsCalculated.WaitOne();
                }


                // Blocks until the subclass reports its leader link; without that signal the
                // client never gets past this point.
                while (!verbondenMetLeader)
                {
                    leaderConnected.WaitOne();
                }
            }


            // Walks the start-position sets from index 0, proposing one per round. It stops when
            // the server accepts one, on disqualification or on an unexpected reply.
            Boolean pick = false;
            int setIndex = 0;
            while (!pick && gelukt)
            {


                StartPositionSet startSet = setup.Starts[setIndex];

                Position startPos;

                // The Leader takes P1 of the set, Guard1 takes P2 and every other role takes P3.
                switch (role)
                {
                    case TeamRole.Guard1:
                        startPos = startSet.P2;
                        break;

                    case TeamRole.Leader:
                        startPos = startSet.P1;
                        break;

                    default:
                        startPos = startSet.P3;
                        break;
                }


                Console.WriteLine("Proposing positie: " + startSet.PositionID + " " + startPos);
                try
                {
                    // Always proposes facing North. A send failure abandons the selection.
                    client.Send(ClientProtocolHelper.FormatStartPosCommand(startSet.PositionID, startPos, Orientation.North));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                    gelukt = false;
                    break;
                }

                type = ClientProtocolHelper.GetMessageType(client.Read(), out data, out messageValidity);
                Console.WriteLine(type.ToString());

                // An invalid reply proposes the same set again without advancing setIndex.
                if (!messageValidity)
                {
                    Console.WriteLine("Invalid messagetype! proposing again");
                    continue;
                }

                switch (type)
                {
                    case ServerMessageType.Ack:
                        setup.startpositie = startPos;
                        pick = true;
                        Console.WriteLine("Positie gekozen!");
                        break;

                    // Nak and False both move on to the next set.
                    case ServerMessageType.Nak:
                        Console.WriteLine("NAK");
                        setIndex++;
                        break;

                    case ServerMessageType.False:
                        {
                            Console.WriteLine("Verkeerde positie gekozen.");
                            setIndex++;
                        }
                        break;

                    case ServerMessageType.Disqualified:
                        pick = true;
                        setup.Disqualified = true;
                        break;

                    // Any other reply type is treated as disqualification and ends the selection.
                    default:
                        Console.WriteLine("Your server is bad and you should feel bad.");
                        setup.Disqualified = true;
                        pick = true;
                        break;
                }
                // Wraps around: with 3 sets, a refusal of set 2 sends the next proposal back to
                // set 0.
                if (setIndex >= setup.Starts.Count)
                    setIndex = 0;
            }
            if (!setup.Disqualified)
            {
                {
                    int number = 0;
                    try
                    {
                        // The start command yields a number that the first HOLD move echoes. The
                        // reply to that move is then parsed as the first game state.
                        ClientProtocolHelper.ReadStartCommand(client.ReadServerMessage(), out number);

                        Move nextMove = Move.HOLD;

                        client.Send(ClientProtocolHelper.FormatMoveCommand(nextMove, number));
                        type = ClientProtocolHelper.GetMessageType(client.Read(), out data, out messageValidity);

                        maps = new Dictionary<Position, int[,]>();

                        try
                        {

                            GameState firstState = client.ReadGameState(data);

                            // If no robot carries robotCode, r keeps its default value.
                            RobotInfo r = new RobotInfo();
                            foreach (RobotInfo info in firstState.Robots)
                                if (info.BotCode == robotCode)
                                    r = info;


                            target = CalculateMaps.GetFirstCrystal(r.Position);
                            Console.WriteLine("Target: " + target);

                            // Route calculation gets the start position and the map size, with
                            // GetLength(0) as X and GetLength(1) as Y, and runs on its own thread.
                            RouteCalc routeCalc = new RouteCalc(setup.startpositie, new Position(setup.Map.GetLength(0), setup.Map.GetLength(1)));

                            new Thread(routeCalc.calculateRoutes).Start();
                            // The first state is answered here before the receive loop starts, so
                            // berichten begins with the server's next message.
                            gameStep(firstState);
                            new Thread(berichten).Start();

                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("Fout bij uitlezen 1e gamestate.");
                            Console.WriteLine(e.ToString());
                        }
                    }

                    catch (Exception e)
                    {
                        Console.WriteLine("Fout bij het uitlezen starcommando.");
                        Console.WriteLine(e.ToString());
                    }
                }
            }
        }

        protected abstract void gameStep(GameState gameState);

        private void berichten()
        {

            // One RobotStats message is expected per count, e.g. 4 teams give 12. The loop ends
            // when all of them have arrived or on disqualification.
            int remaining = setup.NumberOfTeams * 3;
            int time = 0;

            while (!setup.Disqualified && remaining > 0)
            {
                try
                {
                    String[] args;
                    Boolean valid;
                    // Each read handles one server message. An exception is logged and the loop
                    // reads again.
                    ServerMessageType type = ClientProtocolHelper.GetMessageType(client.Read(), out args, out valid);

                    if (DebugModus)
                        Console.WriteLine("Recieved iets.");

                    // An invalid message ends the loop by zeroing remaining and sets setWin, which
                    // also stops Guard's leader loop.
                    if (!valid)
                    {
                        Console.WriteLine("Unknown bericht ontvangen.");
                        remaining = 0; Console.WriteLine(String.Join(" ", args));
                        setup.setWin = true;
                        continue;
                    }

                    switch (type)
                    {
                        // Game states are handled on this thread, so a slow gameStep delays the
                        // reading of the next message.
                        case ServerMessageType.GameState:
                            {
                                if (DebugModus) Console.WriteLine("Recieved gamestate.");
                                GameState gameState = client.ReadGameState(args);
                                gameStep(gameState);
                            }
                            break;

                        // A win sets setWin, but the loop keeps reading until the stats count
                        // reaches zero.
                        case ServerMessageType.Win:
                            {
                                Console.WriteLine(type.ToString() + " " + args[0]);
                                Int32 winner = 0;
                                ClientProtocolHelper.ReadWinCommand(args, out winner);

                                if (winner == setup.TeamNumber) Console.WriteLine("Verheug u, wij hebben gewonnen!");
                                else Console.WriteLine("Schandalig, wij hebben verloren!");

                                if (winner < teams.Length && winner > -1)
                                {
                                    Console.WriteLine("Team " + teams[winner] + " (" + winner + ") " + "heeft gewonnen!");
                                }

                                else
                                    Console.WriteLine("Team " + winner + " heeft gewonnen!");

                                setup.setWin = true;
                            }
                            break;

                        case ServerMessageType.Disqualified:
                            {

                                setup.Disqualified = true;
                            }
                            break;

                        case ServerMessageType.FirstToScore:
                            Int32 team = 0;
                            // FirstToScore and GameTime share the time variable, both in
                            // milliseconds.
                            ClientProtocolHelper.ReadFirstToScoreCommand(args, out team, out time);

                            if (team < teams.Length && team > -1)
                            {
                                Console.WriteLine("Team " + teams[team] + " (" + team + ") " + "scoorde het eerste na " + time.ToString() + " ms.");
                            }

                            else
                                Console.WriteLine("Team " + team + " scoorde het eerste na " + time.ToString() + " ms.");

                            break;

                        case ServerMessageType.GameTime:
                            ClientProtocolHelper.ReadGameTimeCommand(args, out time);
                            Console.WriteLine("Spel duurde " + time.ToString() + " ms lang.");
                            break;

                        case ServerMessageType.RobotStats:
                            Int32 botid = 0;
                            Single opdrachten = 0;
                            Int32 gelopenvakjes = 0;
                            Int32 lasersgebruikt = 0;
                            Int32 lasersgeraakt = 0;
                            Int32 stunned = 0;

                            ClientProtocolHelper.ReadRobotStatCommand(args, out botid, out opdrachten, out gelopenvakjes, out lasersgebruikt, out lasersgeraakt, out stunned);
                            Console.WriteLine("Robot: " + botid + " heeft " + opdrachten + " opdrachten per minuut verwerkt, " + gelopenvakjes + " vakjes gelopen, heeft " + lasersgebruikt + " maal zijn laser gebruikt, waarvan " + lasersgeraakt + " robots het slachtoffer zijn geworden, en was zelf " + stunned + "keer geraakt");
                            // Only RobotStats messages count remaining down.
                            remaining--;

                            break;

                        case ServerMessageType.Score:

                            Int32 scoreAtilla = 0, scoreMithridates = 0, scoreXerxes = 0, scoreSauron = 0;

                            ClientProtocolHelper.ReadFinalScoreCommand(args, out scoreAtilla, out scoreMithridates, out scoreXerxes, out scoreSauron);

                            Console.WriteLine("Het spel is afgelopen! De scores zijn: " + scoreAtilla + " voor Atilla (0), " + scoreMithridates + " voor , Mithridates (1) " + scoreXerxes + " voor Xerxes (2), " + scoreSauron + " voor Sauron (3)");

                            break;

                        // Unknown and any unlisted type end the loop the same way an invalid
                        // message does.
                        case ServerMessageType.Unknown:
                            {
                                Console.WriteLine("Unknown bericht ontvangen.");
                                remaining = 0; Console.WriteLine(String.Join(" ", args));
                                setup.setWin = true;
                            }
                            break;

                        default:
                            {
                                Console.WriteLine("Unknown bericht ontvangen.");
                                remaining = 0; Console.WriteLine(String.Join(" ", args));
                                setup.setWin = true;
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
            Console.WriteLine("Het is afgelopen! Sluit het spel af om nog een keer te beginnen.");
        }



        /// <summary>
        /// Picks one move toward target from current given the facing, where a smaller Y counts as
        /// north and a larger X as east. The X checks run after the Y checks, so when both axes
        /// differ the X axis decides. For example, target (5,3) from (3,5) facing North gives
        /// FORWARD from the Y check, which the X check then replaces with RIGHT. Facing away along
        /// the deciding axis gives BACK, and equal squares give HOLD.
        /// </summary>
        protected Move kiesMove(Position target, Position current, Orientation direction)
        {
            Move best = Move.HOLD;

            if (target.X == current.X && target.Y == current.Y)
                best = Move.HOLD;
            else
            {
                if (target.Y < current.Y)
                {
                    switch (direction)
                    {
                        case Orientation.North:
                            best = Move.FORWARD;
                            break;

                        case Orientation.West:
                            best = Move.RIGHT;
                            break;

                        case Orientation.East:
                            best = Move.LEFT;
                            break;

                        default:
                            best = Move.BACK;
                            break;
                    }
                }

                if (target.Y > current.Y)
                {
                    switch (direction)
                    {
                        case Orientation.South:
                            best = Move.FORWARD;
                            break;

                        case Orientation.West:
                            best = Move.LEFT;
                            break;

                        case Orientation.East:
                            best = Move.RIGHT;
                            break;

                        default:
                            best = Move.BACK;
                            break;
                    }
                }
                if (target.X > current.X)
                {
                    switch (direction)
                    {
                        case Orientation.East:
                            best = Move.FORWARD;
                            break;

                        case Orientation.South:
                            best = Move.LEFT;
                            break;

                        case Orientation.North:
                            best = Move.RIGHT;
                            break;

                        default:
                            best = Move.BACK;
                            break;
                    }
                }

                if (target.X < current.X)
                {
                    switch (direction)
                    {
                        case Orientation.West:
                            best = Move.FORWARD;
                            break;

                        case Orientation.South:
                            best = Move.RIGHT;
                            break;

                        case Orientation.North:
                            best = Move.LEFT;
                            break;

                        default:
                            best = Move.BACK;
                            break;
                    }
                }
            }
            return best;
        }

        /// <summary>
        /// Finds this robot by robotCode and gets the next square toward target, then turns that
        /// square into a move with kiesMove. It returns HOLD when the next square is the current
        /// one.
        /// </summary>
        protected Move stapPositie(GameState gameState)
        {
            RobotInfo self = new RobotInfo();

            foreach (RobotInfo info in gameState.Robots)
                if (info.BotCode == robotCode)
                    self = info;

            Position result = self.Position;

            // Once CalculateMaps is Done, the path comes from GetPath under the maps lock, the
            // same lock Guard takes when it drops a map entry.
            if (CalculateMaps.Done)
            {
                lock (CalculateMaps.maps)
                {
                    result = CalculateMaps.GetPath(self, target);
                }
            }

            else
            {
                // Until then it takes one greedy step. Each later test overwrites the earlier
                // ones, so precedence runs Y down, X down, Y up, X up. From (2,2) toward (0,0) the
                // X test gives (1,2), which the Y test replaces with (2,1).
                if (target.X > self.Position.X)
                    result = new Position(self.Position.X + 1, self.Position.Y);

                if (target.Y > self.Position.Y)
                    result = new Position(self.Position.X, self.Position.Y + 1);

                if (target.X < self.Position.X)
                    result = new Position(self.Position.X - 1, self.Position.Y);

                if (target.Y < self.Position.Y)
                    result = new Position(self.Position.X, self.Position.Y - 1);
            }

            if (DebugModus)
                Console.WriteLine("Volgende stap " + result);

            if (result == self.Position)
                return Move.HOLD;

            return kiesMove(result, self.Position, self.Orientation);

        }
    }
}
