// Stand-in for the access-control host's SDK engine: the directory it talks to can't be had here,
// so this engine keeps its entities in memory. Only the members that the plug-in calls, and what
// the examples and tests need to set up the host's data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Entities.Utilities;
using Genetec.Sdk.Queries;

namespace Genetec.Sdk
{
    public enum EntityType
    {
        Cardholder,
        Credential,
        Partition,
        BadgeTemplate,
        User
    }

    public enum ApplicationType
    {
        SecurityDesk,
        ConfigTool
    }

    public enum CardholderState
    {
        Inactive,
        Active
    }

    public class SdkException : Exception
    {
        public SdkException(string message)
            : base(message)
        {
        }
    }

    public interface IEngine
    {
        User LoggedUser { get; }
        TransactionManager TransactionManager { get; }
        SecurityManager SecurityManager { get; }
        ReportManager ReportManager { get; }
        EntityManager EntityManager { get; }

        Entity GetEntity(Guid guid);

        List<Entity> GetEntities(EntityType type);

        Entity CreateEntity(string name, EntityType type);
    }

    public class Engine : IEngine
    {
        private readonly Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();

        public Engine()
        {
            SecurityManager = new SecurityManager(this);
            ReportManager = new ReportManager(this);
            EntityManager = new EntityManager(this);
            ActionManager = new ActionManager(this);
            LoggedUser = (User)CreateEntity("Operator", EntityType.User);
        }

        public User LoggedUser { get; }
        public TransactionManager TransactionManager { get; } = new TransactionManager();
        public SecurityManager SecurityManager { get; }
        public ReportManager ReportManager { get; }
        public EntityManager EntityManager { get; }
        public ActionManager ActionManager { get; }

        internal IEnumerable<Entity> Entities => entities.Values;

        public Entity CreateEntity(string name, EntityType type)
        {
            Entity entity = type switch
            {
                EntityType.Cardholder => new Cardholder(),
                EntityType.Credential => new Credential(),
                EntityType.Partition => new Partition(),
                EntityType.User => new User(),
                _ => new Entity()
            };
            entity.Guid = Guid.NewGuid();
            entity.Name = name;
            entity.EntityType = type;
            entities.Add(entity.Guid, entity);
            return entity;
        }

        public Entity GetEntity(Guid guid)
        {
            return entities.TryGetValue(guid, out var entity) ? entity : null;
        }

        public List<Entity> GetEntities(EntityType type)
        {
            return entities.Values.Where(entity => entity.EntityType == type).ToList();
        }

        public void DeleteEntity(Guid guid)
        {
            entities.Remove(guid);
        }
    }

    public class EntityManager
    {
        private readonly Engine engine;

        internal EntityManager(Engine engine)
        {
            this.engine = engine;
        }

        public Entity GetEntity(Guid guid)
        {
            return engine.GetEntity(guid);
        }
    }

    /// <summary>
    /// The in-memory engine applies each change at once, so a transaction only records whether it
    /// is still open; a rollback closes it without undoing changes.
    /// </summary>
    public class TransactionManager
    {
        public bool IsTransactionActive { get; private set; }

        public void CreateTransaction()
        {
            IsTransactionActive = true;
        }

        public void CommitTransaction()
        {
            IsTransactionActive = false;
        }

        public void RollbackTransaction()
        {
            IsTransactionActive = false;
        }
    }

    public class SecurityManager
    {
        private readonly Engine engine;

        internal SecurityManager(Engine engine)
        {
            this.engine = engine;
        }

        /// <summary>
        /// Throws where the logged user is not on the access list of the partition.
        /// </summary>
        public bool IsAccessLevelsOnLoggedUserSufficient(Guid partitionGuid)
        {
            if (engine.GetEntity(partitionGuid) is Partition partition && !partition.UserAccess.Contains(engine.LoggedUser.Guid))
                throw new SecurityException("The logged user has no access to partition " + partition.Name);
            return true;
        }
    }

    public class ReportManager
    {
        private readonly Engine engine;

        internal ReportManager(Engine engine)
        {
            this.engine = engine;
        }

        public ReportQuery CreateReportQuery(ReportType reportType)
        {
            // The report type is ignored here and every call gives an entity configuration query
            // over the in-memory entities, while the host's SDK builds a query of the type that is
            // asked for.
            return new EntityConfigurationQuery(engine);
        }
    }

    public enum ReportType
    {
        EntityConfiguration
    }

    /// <summary>
    /// No mail can be sent here: each mail is kept, with the addresses that its recipients held
    /// when it was sent.
    /// </summary>
    public class ActionManager
    {
        private readonly Engine engine;

        internal ActionManager(Engine engine)
        {
            this.engine = engine;
        }

        public List<SentEmail> SentEmails { get; } = new List<SentEmail>();

        public void SendEmail(Email email)
        {
            SentEmails.Add(new SentEmail(email, email.Recipients.Select(guid => (engine.GetEntity(guid) as Cardholder)?.EmailAddress).ToList()));
        }
    }

    public class SentEmail
    {
        public SentEmail(Email email, List<string> addresses)
        {
            Email = email;
            Addresses = addresses;
        }

        public Email Email { get; }
        public List<string> Addresses { get; }
    }
}
