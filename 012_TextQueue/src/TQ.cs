/*
 * Passes TextMessagePackage objects through a local private message queue: a SQL CLR stored
 * procedure builds and sends each package, and readers poll the queue with millisecond timeouts.
 * Each public call opens a fresh queue handle through Init, which creates the queue if it is
 * missing, grants permissions, and sets the XML formatter and SentTime filter that the age checks
 * depend on. A timeout on an empty queue becomes a null result instead of an exception. Before
 * each send, the head message is removed if it is older than the age limit.
 */
using System;
using System.Messaging;
using System.Security.Principal;
using Microsoft.SqlServer.Server;

namespace TextQueue
{
    public static class TQ
    {
        /// <summary>
        /// Age limit of 30 seconds, compared against DateTime.Now minus SentTime; a message sent 31
        /// seconds ago counts as stale.
        /// </summary>
        private static TimeSpan m_DeleteOlderThen = new TimeSpan(0, 0, 30);
        private static string m_QueueName = ".\\Private$\\TextOverlay";

        #region Public

        /// <summary>
        /// Returns top of the queue.
        /// Returns null if no new messages arrived after 10ms
        /// </summary>
        /// <param name="msg"></param>
        public static void Peek(out TextMessagePackage msg)
        {
            Message message = null;
            try
            {
                using (MessageQueue queue = Init(QueueAccessMode.Peek))
                {
                    // Peek leaves the message in place; if nothing arrives within 10 ms a
                    // MessageQueueException is raised and handled below.
                    message = queue.Peek(TimeSpan.FromMilliseconds(10));
                }
            }
            catch(MessageQueueException ex)
            {
                if (IsEmptyQueue(ex))
                {
                    msg = null;
                    return;
                }
                else
                {
                    throw;
                }
            }
            // The as cast yields null rather than throwing when the body is not a
            // TextMessagePackage.
            msg = message.Body as TextMessagePackage;
        }

        /// <summary>
        /// Returns top of the queue. Removes this message from the queue.
        /// Returns null if no new messages arrived after 10ms
        /// </summary>
        /// <param name="msg"></param>
        public static void Receive(out TextMessagePackage msg)
        {
            Message message = null;
            try
            {
                using (MessageQueue queue = Init(QueueAccessMode.Receive))
                {
                    message = queue.Receive(TimeSpan.FromMilliseconds(10));
                }

                DateTime sentTime = message.SentTime;
                // The stale message has already been taken off the queue by Receive, so it is
                // dropped; for example, one sent 45 seconds ago exceeds 30 seconds and the caller
                // gets null.
                if (DateTime.Now.Subtract(sentTime) > m_DeleteOlderThen)
                {
                    msg = null;
                    return;
                }
            }
            catch (MessageQueueException ex)
            {
                if (IsEmptyQueue(ex))
                {
                    msg = null;
                    return;
                }
                else
                {
                    throw;
                }
            }

            msg = message.Body as TextMessagePackage;
        }

        /// <summary>
        /// Exposed as a CLR stored procedure; DateTime.Parse uses the current culture and throws on
        /// unparsable text before the queue is touched.
        /// </summary>
        [SqlProcedure]
        public static void SaveMessage(string message, string messageDate, int cameraId, string objectGuid, string command)
        {
            TextMessagePackage msgBody = new TextMessagePackage();
            msgBody.cameraId = cameraId;
            msgBody.message = message;
            msgBody.command = command;
            msgBody.messageDate = DateTime.Parse(messageDate);
            msgBody.objectGuid = objectGuid;

            // Only the head message is checked, so each send removes at most one stale message.
            RemoveOldMessages();

            using (MessageQueue queue = Init(QueueAccessMode.Send))
            {
                queue.Send(msgBody);
            }
        }

        #endregion

        #region Private

        private static MessageQueue Init(QueueAccessMode accessMode)
        {
            MessageQueue queue;

            // The Create branch grants rights to LocalSystem and Everyone, while the
            // existing-queue branch grants only Everyone; the handle from Create opens with the
            // default access mode, not accessMode.
            if (!MessageQueue.Exists(m_QueueName))
            {
                queue = MessageQueue.Create(m_QueueName);

                // enable non-admin access (both Peek and Receive)
				var sidInvoker = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
                // Translating the well-known SID yields the account name as this machine spells
                // it, whatever its language.
                string userInvoker = sidInvoker.Translate(typeof(NTAccount)).Value;
                SetPermissions(queue, userInvoker);

                var sidEveryone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                string userEveryone = sidEveryone.Translate(typeof(NTAccount)).Value;
                SetPermissions(queue, userEveryone);
            }
            else
            {
                queue = new MessageQueue(m_QueueName, accessMode);
                var sidEveryone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                string userEveryone = sidEveryone.Translate(typeof(NTAccount)).Value;
                SetPermissions(queue, userEveryone);
            }

            // The formatter must list TextMessagePackage so that Body deserializes; the filter
            // flags make SentTime readable for the age checks.
            queue.Formatter = new XmlMessageFormatter(new Type[] { typeof(TextMessagePackage) });
            queue.MessageReadPropertyFilter.SentTime = true;
            queue.MessageReadPropertyFilter.TimeToBeReceived = true;

            return queue;
        }

        /// <summary>
        /// MSMQ reports an empty queue as IOTimeout; Mono's System.Messaging (RabbitMQ provider)
        /// reports it as Generic "No Message Available".
        /// </summary>
        private static bool IsEmptyQueue(MessageQueueException ex)
        {
            // Generic counts as an empty queue only when the Mono.Runtime type is present; on any
            // other runtime a Generic error is rethrown.
            return ex.MessageQueueErrorCode == MessageQueueErrorCode.IOTimeout
                || (ex.MessageQueueErrorCode == MessageQueueErrorCode.Generic && Type.GetType("Mono.Runtime") != null);
        }

        /// <summary>
        /// Mono's System.Messaging has no queue permissions (NotImplementedException); the broker
        /// behind it grants access on its own.
        /// </summary>
        private static void SetPermissions(MessageQueue queue, string user)
        {
            try
            {
                // Full control is granted to the named account.
                queue.SetPermissions(user, MessageQueueAccessRights.FullControl);
            }
            catch (NotImplementedException)
            {
            }
        }

        private static void RemoveOldMessages()
        {
            Message message = null;
            try
            {
                using (MessageQueue queue = Init(QueueAccessMode.Receive))
                {
                    // Peeking first and then receiving by Id removes the head message only when it
                    // is older than the limit; a fresh head is left in place.
                    message = queue.Peek(TimeSpan.FromMilliseconds(5));
                    if (DateTime.Now.Subtract(message.SentTime) > m_DeleteOlderThen)
                    {
                        queue.ReceiveById(message.Id, TimeSpan.FromMilliseconds(5));
                    }
                }
            }
            catch (MessageQueueException ex)
            {
                // An empty queue means nothing to remove, so the exception is swallowed.
                if (IsEmptyQueue(ex))
                {
                }
                else
                {
                    throw;
                }
            }
            catch (InvalidOperationException)
            {
                // The peeked message was taken by another reader before ReceiveById: MSMQ reports
                // that as IOTimeout above, Mono's provider as "Message not available".
            }
        }

        #endregion
    }
}
