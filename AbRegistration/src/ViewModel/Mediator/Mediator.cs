/*
 * Routes messages by string token to lists of Action<object> callbacks kept in one dictionary.
 * Register adds a callback under a token, Unregister removes it, and NotifyColleagues invokes
 * every callback stored for the token in registration order, passing the argument (null in the
 * one-argument form). Unknown tokens are ignored.
 */
using System;
using System.Collections.Generic;
using AbRegistration.ViewModel.Mediator.Interfaces;

namespace AbRegistration.ViewModel.Mediator
{
    public sealed class Mediator : IMediator
    {
	    private readonly IDictionary<String, List<Action<Object>>> PlDict = new Dictionary<String, List<Action<Object>>>();
        
		public void Register(string token, Action<object> callback)
		{
			if (!PlDict.ContainsKey(token))
			{
				var plList = new List<Action<Object>>();
				plList.Add(callback);
				PlDict.Add(token, plList);
			}
			else
			{
			    // A callback is dropped if one already stored under the token has the same
			    // declaring type and method name, so the same handler method from a second
			    // instance is not added.
			    var flag = false;
			    foreach (var k in PlDict[token])
			    {
			        if ($"{k.Method.DeclaringType.FullName}.{k.Method.Name}" ==
			            $"{callback.Method.DeclaringType.FullName}.{callback.Method.Name}")
			        {
			            flag = true;
			        }
			    }
			    if (!flag)
			    {
			        PlDict[token].Add(callback);
			    }
			}
		}
        
		public void Unregister(string token, Action<object> callback)
		{
			if (PlDict.ContainsKey(token))
			{
				PlDict[token].Remove(callback);
			}
		}
        
		public void NotifyColleagues(string token)
		{
			NotifyColleagues(token, null);
		}
        
		public void NotifyColleagues(string token, object args)
		{
			if (PlDict.ContainsKey(token))
			{
				// Callbacks run synchronously on the caller's thread; one that throws stops the
				// ones after it.
				foreach (var action in PlDict[token])
				{
					action(args);
				}
			}
		}
    }
}
