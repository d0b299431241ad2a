/*
 * Data shapes for the chat JSON files: a list of chats per story node, and each chat's script of
 * messages. Fields marked NonSerialized are not read from JSON and hold progress while the game
 * runs.
 */
using System.Collections.Generic;
using System;

namespace SerializableData
{
    [Serializable]
    public class ChatList
    {
        public StoryNodeChat[] ChatsPerNode;
    }

    [Serializable]
    public class StoryNodeChat
    {
        public string activeStoryNode;
        public ChatData[] activeChats;
    }

    [Serializable]
    public class ChatData
    {
        public string ContactName;
        public string ChatJSONPath;
        public string prereqSolution;

        /// <summary>
        /// Not read from JSON; while false, ChatProgram shows the unread indicator.
        /// </summary>
        [NonSerialized]
        public bool unread = false;
    }

    [Serializable]
    public class Chat
    {
        [NonSerialized]
        public int currentMessageId = 0;
        [NonSerialized]
        public List<string> currentFilter = new List<string>();
        [NonSerialized]
        public ChatMessage currentMessage = new ChatMessage();
        [NonSerialized]
        public List<ChatMessage> AlreadySent = new List<ChatMessage>();

        public List<ChatMessage> Messages = new List<ChatMessage>();
    }

    [Serializable]
    public class ChatMessage
    {
        public string Sender = "null";
        public string Content = "null";
        public List<string> AddsFilter = new List<string>();
        public List<string> Filter = new List<string>();
        public bool IsAnswer = false;
        public string revealStorySolution;
        /// <summary>
        /// Set at runtime to the message's index in Messages when it is offered as an answer.
        /// </summary>
        [NonSerialized]
        public int MessageId = 0;
        /// <summary>
        /// Zero means the message belongs to no group.
        /// </summary>
        public int numberFilter = 0;
    }
}
