// Stand-in for DSoft.Messaging: a message bus that calls the handlers registered for an event's type.
using System;
using System.Collections.Generic;

namespace DSoft.Messaging
{
	public abstract class MessageBusEvent
	{
		public object Sender { get; set; }

		public object Data { get; set; }

		public abstract string EventId { get; }
	}

	public class MessageBus
	{
		readonly Dictionary<Type, List<Action<object, MessageBusEvent>>> handlers = new Dictionary<Type, List<Action<object, MessageBusEvent>>>();

		public static MessageBus Default { get; } = new MessageBus();

		public void Register<T>(Action<object, MessageBusEvent> handler) where T : MessageBusEvent
		{
			lock (handlers)
			{
				var list = Handlers(typeof(T));
				if (!list.Contains(handler))
					list.Add(handler);
			}
		}

		public void DeRegister<T>(Action<object, MessageBusEvent> handler) where T : MessageBusEvent
		{
			lock (handlers)
				Handlers(typeof(T)).Remove(handler);
		}

		public void Post(MessageBusEvent evt)
		{
			Action<object, MessageBusEvent>[] list;
			lock (handlers)
				list = Handlers(evt.GetType()).ToArray();
			foreach (var handler in list)
				handler(evt.Sender, evt);
		}

		List<Action<object, MessageBusEvent>> Handlers(Type type)
		{
			if (!handlers.TryGetValue(type, out var list))
				handlers[type] = list = new List<Action<object, MessageBusEvent>>();
			return list;
		}
	}
}
