/*
 * GameEventMessage gives each message a fixed name, and OnNPCTarget always uses the OnLookAtNPC
 * event name while carrying the targeted AIActor, which the parameterless constructor leaves null.
 */
using GALRANIA.AI;

namespace GALRANIA.Messages
{
	public abstract class GameEventMessage
	{
        private readonly string messageName;

		public string MessageName => messageName;

        public GameEventMessage(string messageName)
		{
			this.messageName = messageName;
		}
	}

	public class OnNPCTarget : GameEventMessage
	{

		public AIActor npc;

		public OnNPCTarget(AIActor actor) : base(GameEvents.OnLookAtNPC)
		{
			npc = actor;
		}

		public OnNPCTarget() : base(GameEvents.OnLookAtNPC)
		{

		}
	}
}
