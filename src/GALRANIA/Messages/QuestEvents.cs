// creates events that can be broadcasted and listened to by other classes using the message system.
namespace GALRANIA.Messages
{
    //Quest events let the game know that a quest/objective has been started or completed, so that the game can do something about it. 

    public static class QuestEvents
    {
        //sent from UpdateQuestScript.StartObjective(), when an objective is completed.
        public static string ObjectiveCompleted = "objectiveCompleted";
    }

}
