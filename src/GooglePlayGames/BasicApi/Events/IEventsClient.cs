using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Events
{
    //
    // Summary:
    //     Client for working with Events.
    public interface IEventsClient
    {
        //
        // Summary:
        //     Fetches all Events visible to the signed-in player.
        //
        // Parameters:
        //   source:
        //     DataSource.
        //
        //   callback:
        //     Called when the fetch operation is complete.
        void FetchAllEvents(DataSource source, System.Action<ResponseStatus, List<IEvent>> callback);

        /// <summary>
        /// Fetches the state of a given event.
        /// </summary>
        /// <param name="source">Source - cache or network.</param>
        /// <param name="eventId">The event Id of the task to load.</param>
        /// <param name="callback">Callback when we've completed loading.</param>
        void FetchEvent(DataSource source, string eventId, System.Action<ResponseStatus, IEvent> callback);

        //
        // Summary:
        //     Increments the event counter for the current player.
        //
        // Parameters:
        //   eventId:
        //
        //   stepsToIncrement:
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
