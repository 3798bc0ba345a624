/*
 * Runs a guard robot that takes orders from its team leader and fights or patrols on its own. A
 * listener thread accepts one TCP connection from the leader on port bots[0] and turns its text
 * messages into changes to target, command and verdedigingsrol. gameStep, called from Bot's
 * receive loop, reads those fields on every game state. It first looks for a clear shot along its
 * facing; if there is none, it picks a move by mode: attack mode chases the nearest enemy or heads
 * to target, patrol circles near target, and sentry waits on target and turns toward robots in
 * line. A short history of positions detects being stuck and triggers a burst of random moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RidR;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using RidR.Protocol;


namespace Bots
{
    /// <summary>
    /// Starts its listener after Bot's constructor has already started startGame, which then waits
    /// for this listener to signal leaderConnected.
    /// </summary>
    internal class Guard : Bot
    {
        private Client leader;
        /// <summary>
        /// Only matters while command is false: true means patrol near target, false means sentry
        /// on target.
        /// </summary>
        private Boolean verdedigingsrol = true;

        /// <summary>
        /// Recent positions from which the guard sent a non-HOLD move without shooting, oldest
        /// first, at most 21 entries.
        /// </summary>
        List<Position> afgelopenPosities;

        /// <summary>
        /// The number of random moves still to send; set to 10 when the guard seems stuck.
        /// </summary>
        int randomMoves = 0;

        public Guard(Int32[] bots, TeamRole role, String ipAdres, Int32 poort)
            : base(bots, role, ipAdres, poort)
        {
            afgelopenPosities = new List<Position>();

            new Thread(listener).Start();
        }

        private void listener()
        {
            try
            {
                Console.WriteLine("Started Listening!");
                // Listens on every local address at port bots[0] and accepts a single connection,
                // then stops the listener.
                TcpListener tcpListener = new TcpListener(IPAddress.Any, this.bots[0]);
                tcpListener.Start();
                using TcpClient tcpClient = tcpListener.AcceptTcpClient();
                tcpListener.Stop();
                Console.WriteLine("Verbinding gemaakt met Leader!");
                leader = new Client(tcpClient);
                // The flag is set before the event so that startGame's loop sees it as true when
                // it wakes.
                verbondenMetLeader = true;
                leaderConnected.Set();
                Boolean verder = true;
                // Reads leader lines until the text "Unknown" arrives or Bot's receive loop sets
                // setWin. Any exception, including a bad number in a message, ends the loop
                // through the outer catch.
                while (verder && !setup.setWin)
                {
                    String message = leader.Read();
                    if (message == "Unknown")
                        verder = false;
                    else
                        readLeaderMessage(message);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }

        }

        /// <summary>
        /// Messages are space-separated words with the type first, e.g. "TARGET 4 7" sets target to
        /// (4,7). Types other than the four below are ignored, and NOHELP is only logged when it
        /// changes the target.
        /// </summary>
        private void readLeaderMessage(String s)
        {
            String[] messageParts = s.Split();
            if(messageParts[0] != "NOHELP")
                Console.WriteLine("MESSAGE FROM LEADER: " + s);

            switch (messageParts[0])
            {
                case "TARGET":
                    Position tempPos = new Position(Int32.Parse(messageParts[1]), Int32.Parse(messageParts[2]));
                    // A new target drops the map entry kept for the old one, under the shared maps
                    // lock, before switching.
                    if (target != tempPos)
                    {
                        lock (CalculateMaps.maps)
                        {
                            CalculateMaps.maps.Remove(target);
                        }
                        target = tempPos;
                    }
                    break;

                case "COMMAND":
                    switch (messageParts[1])
                    {
                        case "ATTACK":
                            command = true;
                            break;
                        // Any COMMAND word other than ATTACK turns attack mode off and picks
                        // patrol or sentry by an even random choice.
                        default:
                            command = false;
                            Random random = new Random();
                            int outcome = random.Next() % 2;
                            if (outcome == 0)
                            {
                                verdedigingsrol = true;
                                Console.WriteLine("Patrol mode engaged");
                            }else
                            {
                                verdedigingsrol = false;
                                Console.WriteLine("Sentry bot mode engaged");
                            }
                            break;
                    }
                    break;

                // A help call switches to patrol mode around the caller's position, with attack
                // mode off.
                case "HELP":
                    Position helpPos = new Position(Int32.Parse(messageParts[1]), Int32.Parse(messageParts[2]));
                    Console.WriteLine("HELP REQUESTED AT: " + helpPos.ToString());
                    target = helpPos;
                    verdedigingsrol = true; //enforced defense
                    command = false;
                    break;

                case "NOHELP":
                    Position pos = new Position(Int32.Parse(messageParts[1]), Int32.Parse(messageParts[2]));
                    if (target != pos)
                    {
                        Console.WriteLine("MESSAGE FROM LEADER: " + s);
                        target = pos; 
                    }
                    break;
            }
        }

        /// <summary>
        /// Decides to shoot or move for one game state and sends the answer with the state's
        /// MoveCode. A clear shot wins unless the guard is in patrol mode more than 6 from target
        /// or random moves are pending.
        /// </summary>
        protected override void gameStep(GameState gameState)
        {
            RobotInfo current = new RobotInfo();
            Move move = Move.FORWARD;

            // While stunned, the thread sleeps for the remaining TimeOut in ms before deciding,
            // which also holds up Bot's receive loop.
            if (gameState.TimeOut > 0)
            {
                if (DebugModus)
                    Console.WriteLine("Ik ben geraakt! Help! Nog " + gameState.TimeOut + " ms over.");
                Thread.Sleep(gameState.TimeOut);
            }

            if (DebugModus)
                Console.WriteLine("Ik zie de volgende robots:");
            foreach (RobotInfo info in gameState.Robots)
            {
                if (DebugModus)
                    Console.Write(" " + info.BotCode.ToString());
                if (info.BotCode == robotCode)
                    current = info;
            }
            if (DebugModus)
                Console.Write(".");

            Boolean attack = false;
            Boolean collision = false;

            int range = 0;

            // A friendly laser that starts on the square directly ahead marks a collision. That
            // skips the aim scan below, so the guard does not shoot.
            foreach (LaserRange info in gameState.Lasers)
            {
                if (info.TeamId == setup.TeamNumber) //friendly
                {
                    if (current.Orientation == Orientation.North) //noord
                    {
                        if (info.StartPoint == new RidR.Position(current.Position.X, current.Position.Y - 1))
                        {
                            collision = true;
                        }
                    }
                    if (current.Orientation == Orientation.South) //zuid
                    {
                        if (info.StartPoint == new RidR.Position(current.Position.X, current.Position.Y + 1))
                        {
                            collision = true;
                        }
                    }
                    if (current.Orientation == Orientation.West) //West
                    {
                        if (info.StartPoint == new RidR.Position(current.Position.X - 1, current.Position.Y))
                        {
                            collision = true;
                        }
                    }
                    if (current.Orientation == Orientation.East) //Oost
                    {
                        if (info.StartPoint == new RidR.Position(current.Position.X + 1, current.Position.Y))
                        {
                            collision = true;
                        }
                    }
                }
            }

            if (!collision)
            {
                // Scans for other robots straight ahead in the facing direction within 10 squares
                // on the same column or row, where North means a smaller Y. range becomes the
                // distance to the farthest such robot, and a friend in that line sets collision.
                // E.g. at (5,10) facing North with an enemy at (5,4), range is 6.
                foreach (RobotInfo info in gameState.Robots)
                {
                    if (info.BotCode != robotCode) // vijanden, en vrienden die in de vuurlijn staan
                        if (info.Position.X == current.Position.X && Math.Abs(info.Position.Y - current.Position.Y) <= 10) // Zien we ze op hetzelfde punt op de horizontale as, en niet te ver weg?
                        {
                            if (info.Position.Y < current.Position.Y && current.Orientation == Orientation.North) // de robot heeft een hogere hoogte; bovenop de assa
                            {
                                attack = true;
                                if (info.Team == setup.TeamNumber)
                                {
                                    collision = true;
                                }
                                if (range < Math.Abs(info.Position.Y - current.Position.Y))
                                {
                                    range = Math.Abs(info.Position.Y - current.Position.Y);
                                }
                            }

                            else if (info.Position.Y > current.Position.Y && current.Orientation == Orientation.South)
                            {
                                attack = true;
                                if (info.Team == setup.TeamNumber)
                                {
                                    collision = true;
                                }
                                if (range < Math.Abs(info.Position.Y - current.Position.Y))
                                {
                                    range = Math.Abs(info.Position.Y - current.Position.Y);
                                }
                            }
                        }
                        else if (info.Position.Y == current.Position.Y && Math.Abs(info.Position.X - current.Position.X) <= 10)
                        {
                            if (info.Position.X < current.Position.X && current.Orientation == Orientation.West)
                            {
                                attack = true;
                                if (info.Team == setup.TeamNumber)
                                {
                                    collision = true;
                                }
                                if (range < Math.Abs(info.Position.X - current.Position.X))
                                {
                                    range = Math.Abs(info.Position.X - current.Position.X);
                                }
                            }
                            else if (info.Position.X > current.Position.X && current.Orientation == Orientation.East)
                            {
                                attack = true;
                                if (info.Team == setup.TeamNumber)
                                {
                                    collision = true;
                                }
                                if (range < Math.Abs(info.Position.X - current.Position.X))
                                {
                                    range = Math.Abs(info.Position.X - current.Position.X);
                                }
                            }
                        }
                }
                if (collision) // Als er een vriend op spoor staat wordt attack op false gezet, zodat dit team dus niet zal schieten
                    attack = false;
            }

            // A move is chosen only when there is no clear shot or attack mode is off; in attack
            // mode with a clear shot the guard just fires.
            if (!attack  || !command)
            {
                int enemies = 0;
                foreach (RobotInfo info in gameState.Robots)
                {
                    // Counts robots of other teams closer than 20 by Manhattan distance; the
                    // guard's own team never counts.
                    if (info.Team != setup.TeamNumber && Position.ManhattenDistance(info.Position, current.Position) < 20)
                        enemies++;
                }


                if (!command)
                {
                    if (verdedigingsrol)
                    {

                        // Patrol: beyond 6 squares from target it walks there and drops any shot.
                        if ((Position.ManhattenDistance(current.Position, target) > 6))
                        {
                            attack = false;
                            move = stapPositie(gameState);
                        }
                        else
                        {
                            if (!attack)
                            {
                                if (enemies > 0)
                                    move = moveVoorSchieten(gameState, current);
                                else
                                {
                                    // With no enemy near, a distance of exactly 6 gives RIGHT and
                                    // a closer one gives FORWARD.
                                    if ((Position.ManhattenDistance(current.Position, target) > 5))
                                        move = Move.RIGHT;
                                    else
                                        move = Move.FORWARD;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Sentry: walks until it stands exactly on target.
                        if (Position.ManhattenDistance(current.Position, target) > 0)
                            move = stapPositie(gameState);
                        else
                        {
                            if (!attack)
                            {
                                // On target it turns toward the first other robot sharing its row
                                // or column, with BACK replaced by RIGHT. Each robot that does not
                                // line up sets HOLD, so when none lines up the move is HOLD.
                                foreach (RobotInfo info in gameState.Robots)
                                {
                                    if (info.BotCode != robotCode && (info.Position.X == current.Position.X || info.Position.Y == current.Position.Y))
                                    {
                                        move = kiesMove(info.Position, current.Position, current.Orientation);
                                        if (move == Move.BACK)
                                            move = Move.RIGHT;
                                        break;
                                    }
                                    else
                                        move = Move.HOLD;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Attack mode without a clear shot: it chases the nearest enemy if one is
                    // within 20, otherwise it walks to target and holds once within distance 1.
                    if (enemies > 0)
                    {
                        move = moveVoorSchieten(gameState, current);
                    }
                    else
                    {
                        move = stapPositie(gameState);
                        if (Position.ManhattenDistance(current.Position, target) < 2)
                        {
                            move = Move.HOLD;
                        }
                    }
                }
            }


            // Drops the oldest entry once more than 20 are kept, so with the add below the list
            // holds at most 21 entries.
            if (afgelopenPosities.Count > 20)
                afgelopenPosities.RemoveAt(0);

            // Only moves that are neither HOLD nor shots are recorded.
            if(move != Move.HOLD && !attack)
                afgelopenPosities.Add(current.Position);

            int blocked = 0;

            afgelopenPosities.TrimExcess();

            // Counts the entries equal to the oldest one; the loop does not run when the list is
            // empty. More than 10 matches, e.g. 11 attempts from the same square, counts as stuck.
            for (int i = 0; i < afgelopenPosities.Count; i++)
            {
                if (afgelopenPosities[0] == afgelopenPosities[i])
                {
                    blocked++;
                }
            }
            // A new burst of 10 random moves starts only after the previous burst has run out.
            if (blocked > 10 && randomMoves == 0)
            {
                if (DebugModus)
                    Console.WriteLine("Tevaak tegen iemand aangekomen, ik ga een random move uitvoeren.");
                randomMoves = 10;
            }

            if (randomMoves > 0)
            {
                Random random = new Random();
                // Casts a number from 0 to 4 to Move. Random moves replace both shooting and the
                // chosen move.
                Move randomMove = (Move)random.Next(5);
                if (DebugModus)
                {
                    Console.WriteLine("Mijn positie is:" + current.Position.ToString());
                    Console.WriteLine("Tevaak tegen iemand aangekomen, ik ga een random move uitvoeren.");
                    Console.WriteLine("Ik ga naar " + randomMove.ToString());
                }
                    

                client.Send(ClientProtocolHelper.FormatMoveCommand(randomMove, gameState.MoveCode));
                randomMoves--;
            }
            else
            {
                if (attack)
                {
                    // Fires with the distance to the farthest in-line robot from the aim scan as
                    // range.
                    String moveCommand = ClientProtocolHelper.FormatShootCommand(range, gameState.MoveCode);
                    if (DebugModus)
                    {
                        Console.WriteLine("Firing! Take Cover!");
                        Console.WriteLine("Mijn positie is:" + current.Position.ToString());
                        Console.WriteLine(moveCommand);
                    }
                    client.Send(moveCommand);
                }

                else
                {
                    String moveCommand = ClientProtocolHelper.FormatMoveCommand(move, gameState.MoveCode);
                    if (DebugModus)
                    {
                        Console.WriteLine("Ik ga naar " + ClientProtocolHelper.FormatMoveCommand(move, gameState.MoveCode));
                        Console.WriteLine("Mijn positie is:" + current.Position.ToString());
                        Console.WriteLine("Target: " + target.ToString());
                    }
                    client.Send(moveCommand);
                }
            }
        }

        /// <summary>
        /// Steps one square relative to the nearest enemy by Manhattan distance, where the first
        /// one found wins ties. gameStep calls it only when an enemy is within 20.
        /// </summary>
        public Move moveVoorSchieten(GameState gameState, RobotInfo self)
        {
            Move move = Move.FORWARD;

            RobotInfo closestEnemy = new RobotInfo();
            Boolean enemyFound = false;

            foreach(RobotInfo info in gameState.Robots)
            {
                if (info.Team != setup.TeamNumber)
                    if (!enemyFound)
                    {
                        closestEnemy = info;
                        enemyFound = true;
                    }

                    else if (Position.ManhattenDistance(closestEnemy.Position, self.Position) > Position.ManhattenDistance(info.Position, self.Position))
                    {
                        closestEnemy = info;
                    }
            }

            // When the X gap is at least the Y gap, a Y gap of 10 or less gives a step along X
            // toward the enemy, and a larger Y gap gives a step along Y. Self (10,10) with an
            // enemy at (2,14) has gaps 8 and 4, so the step is to (9,10). Self (0,0) with an enemy
            // at (30,25) has gaps 30 and 25, so the step is to (0,1).
            if (Math.Abs(self.Position.X - closestEnemy.Position.X) >= Math.Abs(self.Position.Y - closestEnemy.Position.Y))
            {
                if (Math.Abs(self.Position.Y - closestEnemy.Position.Y) <= 10)
                {
                    if (self.Position.X > closestEnemy.Position.X)
                    {
                        Position temp = new Position();
                        temp.X = self.Position.X - 1;
                        temp.Y = self.Position.Y;
                        
                        move = kiesMove(temp, self.Position, self.Orientation);
                    }
                    
                    else if (self.Position.X < closestEnemy.Position.X)
                    {
                        Position temp = new Position();
                        temp.X = self.Position.X + 1;
                        temp.Y = self.Position.Y;

                        move = kiesMove(temp, self.Position, self.Orientation);
                    }
                    else if (self.Position.X == closestEnemy.Position.X)
                    {
                        Position temp = new Position();
                        temp.X = self.Position.X;
                        temp.Y = self.Position.Y;
                        if (self.Position.Y > closestEnemy.Position.Y)
                            temp.Y -= 1;
                        else
                            temp.Y += 1;

                        move = kiesMove(temp, self.Position, self.Orientation);
                    }
                }
                else
                {
                    if (self.Position.Y > closestEnemy.Position.Y)
                    {
                        Position temp = new Position();
                        temp.X = self.Position.X;
                        temp.Y = self.Position.Y - 1;

                        move = kiesMove(temp, self.Position, self.Orientation);
                    }

                    if (self.Position.Y < closestEnemy.Position.Y)
                    {
                        Position temp = new Position();
                        temp.X = self.Position.X;
                        temp.Y = self.Position.Y + 1;

                        move = kiesMove(temp, self.Position, self.Orientation);
                    }
                }
            }

            else
            {
                // The mirror case with the axes swapped: an X gap of 10 or less gives a step along
                // Y toward the enemy, and a larger X gap gives a step along X.
                if (Math.Abs(self.Position.X - closestEnemy.Position.X) <= 10)
                {
                    if (self.Position.Y > closestEnemy.Position.Y)
                    {
                        Position temp = new Position();
                        temp.X = self.Position.X;
                        temp.Y = self.Position.Y - 1;

                        move = kiesMove(temp, self.Position, self.Orientation);
                    }
                    else if (self.Position.Y < closestEnemy.Position.Y)
                    {
                        Position temp = new Position();
                        temp.X = self.Position.X;
                        temp.Y = self.Position.Y + 1;

                        move = kiesMove(temp, self.Position, self.Orientation);
                    }
                    else if (self.Position.Y == closestEnemy.Position.Y)
                    {
                        Position temp = new Position();
                        temp.X = self.Position.X;
                        temp.Y = self.Position.Y;
                        if (self.Position.X > closestEnemy.Position.X)
                            temp.X -= 1;
                        else
                            temp.X += 1;

                        move = kiesMove(temp, self.Position, self.Orientation);
                    }
                }
                else
                {
                    if (self.Position.X > closestEnemy.Position.X)
                    {
                        Position temp = new Position();
                        temp.X = self.Position.X - 1;
                        temp.Y = self.Position.Y;

                        move = kiesMove(temp, self.Position, self.Orientation);
                    }

                    if (self.Position.X < closestEnemy.Position.X)
                    {
                        Position temp = new Position();
                        temp.X = self.Position.X + 1;
                        temp.Y = self.Position.Y;

                        move = kiesMove(temp, self.Position, self.Orientation);
                    }
                }
            }
            return move;
        }
    }
}
