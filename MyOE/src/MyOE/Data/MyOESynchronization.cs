using System;
using System.Collections.Generic;
using System.Data;

using MyOE.Utils;
using MyOE.UI.Controls;
using MyOE.Data.Events;
using MyOE.Plugins;

namespace MyOE.Data
{
  /// <summary>
  /// Merges a remote event list into the local event table and reports which events each side must
  /// add, update or remove.
  /// </summary>
  public class MyOESynchronization: IMyOESynchronization
	{
    #region IMyOESynchronization Members

    public SynchronizationResult SynchronizeEvent(ItemList remote_eventlist, DateTime start, DateTime end)
    {
      return SynchronizeEvent(remote_eventlist, start, end, null);
    }
		#endregion

		/// <summary>
		/// With a null url every local event is compared with the remote list; otherwise only local
		/// events whose "url" field equals url are. Items are removed from remote_eventlist as they
		/// are matched, so after the call it holds only the remote events that were new locally.
		/// </summary>
		public SynchronizationResult SynchronizeEvent(ItemList remote_eventlist, DateTime start, DateTime end, string url)
    {
			SynchronizationResult result = new SynchronizationResult();

			// "to" list in local to add in remote
			ItemList newInLocal = new ItemList();
			// remote "clone" list
			ItemList clone = new ItemList();
			// Untouched copy of the remote list, kept because remote_eventlist shrinks as matches
			// are removed, and the reverse pass needs every remote id.
			clone.AddRange(remote_eventlist);

			EventRepository er = new EventRepository();

			// The widest range, so no stored event is left out of the comparison by its date.
			er.BeginDate = DateTime.MinValue;
			er.EndDate = DateTime.MaxValue;
			// no instance for very occurence, just a simple me
			er.DoNotGenerateInstance = true;

			ItemList local_eventlist = null;
			if (url == null)
			{
				// get which are in local
				er.CreateListFromDB();

				local_eventlist = er.Items;
			}
			else
			{
				// only for this url
				local_eventlist = er.CreateItemsFromField("url", url);
			}

			result.ToUpdateRemotelyEvents = new ItemList();
			result.UpdatedLocallyEvents = new ItemList();
			result.ToRemoveRemotelyAndLocallyEvents = new ItemList();

			// for all local event
			foreach (EventItem local_item in local_eventlist)
			{
				// no remote id, user created event, no url, push to the server list
				if (local_item.RemoteID == "")
					newInLocal.Add(local_item);
				else
				{
					// remote id
					// check if the event was updated
					if (local_item.Updated)
					{
						// A local edit wins: the remote copy is dropped from the list so it cannot
						// overwrite the edit below.
						result.ToUpdateRemotelyEvents.Add(local_item);
						local_item.Updated = false;

						// do not forget to commit, if persist, the "updated" property won't be saved to db
						local_item.Commit();

						// remove it from the remote list
						foreach (EventItem remote_item in remote_eventlist)
						{
							if (remote_item.RemoteID == local_item.RemoteID)
							{
								remote_eventlist.Remove(remote_item);
								break;
							}
						}
					}
					else if (local_item.Deleted)
					{
						result.ToRemoveRemotelyAndLocallyEvents.Add(local_item);

						foreach (EventItem remote_item in remote_eventlist)
						{
							if (remote_item.RemoteID == local_item.RemoteID)
							{
								remote_eventlist.Remove(remote_item);
								break;
							}
						}

					}
					else // check if updated remotely
					{
						// find the event in the remote event list
						foreach (EventItem remote_item in remote_eventlist)
						{
							// found the event with same id
							if (remote_item.RemoteID == local_item.RemoteID)
							{
								remote_item.Updated = false;

								remote_item.SaveParam();

								// assign remote properties to the local event (except id apparently in this case)
								string id = local_item.ID;
								bool hasUpdated = false;

								foreach (string key in remote_item.Properties.Keys)
								{
									// A missing local property counts as changed, which also
									// avoids calling Equals on null.
									if (local_item.Properties[key] == null || !local_item.Properties[key].Equals(remote_item.Properties[key]))
									{
										System.Diagnostics.Trace.WriteLine("Event sync, property changed: "+key+", oldv: "+local_item.Properties[key]+", newv: "+remote_item.Properties[key]);
										local_item.Properties[key] = remote_item.Properties[key];

										// the param was updated                                
										if (key == "param")
											local_item.ReloadParam();

										hasUpdated = true;
									}
								}
								// Restores the local ID in case the property copy replaced it.
								local_item.ID = id;

								local_item.WholeDayEvent = remote_item.WholeDayEvent;

								local_item.Updated = false;

								// only save and commit if some iCalendar properties were updated !
								if (hasUpdated)
								{
									// Saving and committing only on a real change keeps unchanged
									// events out of UpdatedLocallyEvents.
									local_item.SaveParam();

									// do not forget to commit, if persist, the "updated" property won't be saved to db
									local_item.Commit();

									result.UpdatedLocallyEvents.Add(local_item);
								}

								// Removing inside the foreach is only allowed because the loop
								// breaks right after.
								remote_eventlist.Remove(remote_item);
								break;
							}
						}
					}
				}
			}

			/////////////////////////////////////////////////////////////
			// now do the reverse test !!
			// test for remotely deleted and new remote ones
      ItemList clone2 = new ItemList();
      // Starts from every local event that has a remote id, then drops those whose RemoteID appears
      // in the original remote list; what remains has no remote counterpart.
      foreach (EventItem e in local_eventlist)
      {
        if (!String.IsNullOrEmpty(e.RemoteID))
          clone2.Add(e);
      }

      // delete previous ones in clone2
      foreach (EventItem i in clone)
      {
        for (int j = 0; j < clone2.Count; j++)
        {
          EventItem c = clone2[j] as EventItem;
          if (c.RemoteID == i.RemoteID)
          {
            clone2.Remove(c);
            break;
          }
        }
      }

      // events, candidate for deletion
      foreach (EventItem i in clone2)
      {
        // removed remotely
        if (i.RemoteID != null && i.RemoteID.Length > 0)
        {
          // Only events that once had a remote id are deleted; events created locally without one
          // are pushed remotely instead.
          System.Diagnostics.Trace.WriteLine("This event was probably removed remotely: " + i.Title);
          er.DeleteItemFromDB(i);
        }
      }

			result.AddedLocallyEvents = remote_eventlist;
      result.RemovedLocallyEvents = clone2;

      // EndAdd runs in finally, so adds already queued are committed even if a later item throws.
      using (IDbConnection con = DatabaseHelper.CreateDBConnection())
      {
        try
        {
          // locally added remote items
          foreach (EventItem remote_item in remote_eventlist)
          {
            // if remote got no id, use the guid
            if (String.IsNullOrEmpty(remote_item.RemoteID) == true)
            {
              // A remote event without an id is keyed by its Guid so later syncs can match it.
              remote_item.RemoteID = remote_item.Guid;
            }

            bool find = false;
            foreach (EventItem i in local_eventlist)
            {
              if (i.RemoteID == remote_item.RemoteID)
              {
                find = true;
                break;
              }
            }
            remote_item.Updated = false;
            if (find == false)
            {
              // add locally the event !
              er.AsyncAdd(remote_item);
              // Adding it to the local list keeps a second remote entry with the same RemoteID
              // from being added again in this loop.
              local_eventlist.Add(remote_item);
            }

          }
        }

        finally
        {
          // commit even even exception !
          er.EndAdd();
        }
      }
      er.Dispose();

			result.ToAddRemotelyEvents = newInLocal;

			return result;
    }

  }
}
