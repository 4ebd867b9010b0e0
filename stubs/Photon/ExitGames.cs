// Stands in for Photon PUN (ExitGames.Client.Photon): no real server, everything runs in-process.
using System;
using System.Collections.Generic;
using System.Threading;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Photon's property table: a key that is missing reads as null.
    /// </summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object val;
                return TryGetValue(key, out val) ? val : null;
            }
            set { base[key] = value; }
        }
    }

    public static class SupportClass
    {
        /// <summary>
        /// Calls myMethod on a background thread every millisecondsInterval while it returns true.
        /// The thread stops once PhotonServer.Reset starts a new scene.
        /// </summary>
        public static void CallInBackground(Func<bool> myMethod, int millisecondsInterval = 100)
        {
            var generation = PhotonNetwork.Generation;
            var thread = new Thread(() =>
            {
                PhotonNetwork.ThreadGeneration = generation;
                while (PhotonNetwork.Generation == generation)
                {
                    bool again;
                    try
                    {
                        again = myMethod();
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine(e);
                        again = false;
                    }
                    if (!again) return;
                    Thread.Sleep(millisecondsInterval);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
