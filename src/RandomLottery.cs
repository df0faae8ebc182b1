/*
 * Static weighted draws over tickets with a 0–100 chance. The array overload tests tickets from
 * the lowest chance to the highest and returns the first that wins its own roll. The single
 * overload tests one ticket.
 */
using UnityEngine;
using System;
using System.Linq;

public class RandomLottery : MonoBehaviour {

  public static LotteryTicket raffle( LotteryTicket[] tickets ) {
    // For example, with tickets of chance 10 and 50, the first wins 10% of the time and the second
    // otherwise, because it is also the fallback. An empty array makes the fallback index −1.
    LotteryTicket[] sortedOrder = tickets.OrderBy( i => i.chance ).ToArray(); // Inaccurate!
    foreach ( LotteryTicket ticket in sortedOrder ) {
      if ( UnityEngine.Random.Range( 0f, 100f ) < ticket.chance ) {
        return ticket;
      }
    }
    return sortedOrder[sortedOrder.Length - 1];
  } // eo raffle

  public static bool raffle( LotteryTicket ticket ) {
    if ( UnityEngine.Random.Range( 0f, 100f ) < ticket.chance ) {
      return true;
    } else {
      return false;
    }
  } // eo raffle


  [System.Serializable]
  public class LotteryTicket {
    [NonSerialized]
      public int identifier = -1;
    [Range( 0f, 100f )]
      public float chance;

    public LotteryTicket() {
      // The identifier comes from the default object hash and is excluded from serialization, so
      // it is set anew on each construction.
      identifier = GetHashCode();
    }
  } // eo lottery ticket
}
