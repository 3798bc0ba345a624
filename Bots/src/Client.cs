using RidR;
using RidR.Protocol;
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace Bots
{
    class Client
    {
        /// <summary>
        /// Connect with an TCP Server
        /// </summary>
        private StreamWriter clientOut;
        private StreamReader clientIn;
        /// <summary>
        /// Give access to reader.
        /// </summary>
        public StreamReader Stream { get { return clientIn; } } 
                
        /// <summary>
        /// Create a connection with an existing reader/input pair
        /// </summary>
        /// <param name="tcpClient">The Network stream of the connection</param>
        public Client(TcpClient tcpClient)
        {
            NetworkStream stream = tcpClient.GetStream();

            clientOut = new StreamWriter(stream);
            clientIn = new StreamReader(stream);
            clientOut.AutoFlush = true;
        }

        /// <summary>
        /// Write a message to the Client
        /// </summary>
        /// <param name="msg">The message to write</param>
        public void Send(string msg)
        {
            try
            {
                clientOut.WriteLine(msg);
            }
            catch
            {
                Console.WriteLine("Er kon geen verbinding gemaakt worden.");
                throw;
            }
        }

        /// <summary>
        /// Read message from the Client.
        /// </summary>
        /// <returns>Read parameter from the stream.</returns>
        public string Read()
        {
            try
            {
                return clientIn.ReadLine();
            }
            catch
            {
                Console.WriteLine("Error, verbinding verbroken.");
                return "Unknown";
            }
        }

        /// <summary>
        /// Get the servermessage and seperate it.
        /// </summary>
        /// <returns>Get an array of strings from the Server.</returns>
        public string[] ReadServerMessage()
        {
            string[] r;
            bool valid;
            ClientProtocolHelper.GetMessageType(Read(), out r, out valid);
            return r;
        }

        /// <summary>
        /// Read the gamestate and its arguments
        /// </summary>
        /// <param name="args">The positions to read</param>
        /// <returns>The read game state</returns>
        public GameState ReadGameState(string[] args)
        {
            GameState gameState = new GameState(); //Create new strcut
            try
            {
                //Gebruik de ClientProtocolHelper voor het lezen van een gamestate commando
                ClientProtocolHelper.ReadGameStateCommand(args, clientIn, out gameState.MoveCode, out gameState.Robots, out gameState.Lasers, out gameState.Scores, out gameState.TimeOut);
            }
            catch (Exception e)
            {
                Console.WriteLine("Fout bij het ophalen van de gamestate: " + e);
                Console.WriteLine("Controleer de verbinding, en maak gebruik van ServerProtocol.cs .");
            }
            return gameState;
        }
    }
}
