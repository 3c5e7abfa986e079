/*
 * Publishes a raw string to a RabbitMQ direct exchange named by ExchangeName, encoded as UTF-8
 * bytes, through the shared advanced bus held by RabbitMqBus.
 */
using System;
using System.Text;
using EasyNetQ;
using EasyNetQ.Topology;
using SOLTETEC.LinkedIn.BusinessServices.Interfaces;
using Newtonsoft.Json.Linq;
 
namespace SOLTETEC.LinkedIn.BusinessServices.Implementations
{
    public class LeadNotificationContentBusinessService: ILeadNotificationContentBusinessService
    {
        public string ExchangeName { get; set; }

        public LeadNotificationContentBusinessService()
        {
        }
        public void Add(string data)
        {
            // The exchange is declared on every call. RabbitMqBus.Init must already have run, or
            // the shared bus is null.
            var advancedBus = RabbitMqBus.GetAdvancedBus(ExchangeName, "direct", out IExchange exchange);
            var messageProperties = new MessageProperties();
            var bytes = Encoding.UTF8.GetBytes(data);
            // Published with an empty routing key and the mandatory flag set. Only queues bound
            // with an empty key receive it.
            advancedBus.Publish(exchange, string.Empty, true, messageProperties, bytes);
        }
        private void LogForResubmit(JObject dataReceiverRequest, Exception exception)
        {
        }
        
    }
}
