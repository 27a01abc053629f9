using System;
using System.Collections;
using UnityEngine;
using IXBERO.Scheduling;

namespace LanvoRix
{
    ///<summary> Asynchronous functions for coroutines </summary>
    public class Wait
    {
        /// <summary>
        /// Returns the predicate unchanged for the caller to yield.
        /// </summary>
        public static Func<bool> UntilTrue(Func<bool> isDone)
        {
            return isDone;
        }
    
        public static IEnumerator UntilTrue(Func<bool> isDone, double intervals)
        {
            // isDone is checked before every yield, then again an interval later. If it is already
            // true, nothing is yielded.
            while (!isDone()) { yield return Timing.time + intervals; }
        }
        
        public static IEnumerator UnityUntilTrue(Func<bool> isDone)
        {
            // A null yield waits one Unity frame per check.
            while (!isDone()) { yield return null; }
        }
    
        ///<summary> Wait for a set amount of milliseconds </summary>
        public static IEnumerator Milliseconds(double amount)
        { 
            // Yields an absolute target time, not a duration. Example: Timing.time 10 and amount
            // 500 give 10.5.
            yield return Timing.time + amount / 1000d;
        }
        
        ///<summary> Wait for a set amount of seconds </summary>
        public static IEnumerator Seconds(double amount)
        {
            yield return Timing.time + amount;
        }
        
        ///<summary> Wait for a set amount of minutes </summary>
        public static IEnumerator Minutes(double amount)
        {   
            // Example: 2 minutes yields Timing.time + 120.
            yield return Timing.time + amount * 60;
        }
        
        ///<summary> Wait for a set amount of hours </summary>
        public static IEnumerator Hours(double amount)
        {
            yield return Timing.time + amount * 60 * 60;
        }
        
        ///<summary> Wait for a set amount of days </summary>
        public static IEnumerator Days(double amount)
        {
            yield return Timing.time + amount * 60 * 60 * 24;
        }
        
        ///<summary> Wait until the next game frame (may be closer than the timing frame) </summary>
        public static IEnumerator Frame()    
        {    
            yield return null;
        }
        
        ///<summary> Wait a set amount of game frames (may be more than timing frames) </summary>        
        public static IEnumerator Frames(int count)
        {
            // Each yield is a nested Frame() enumerator. A count of 0 or less yields nothing.
            for (int i = 0; i < count; i ++) 
                yield return Frame();
        }
    }
}
