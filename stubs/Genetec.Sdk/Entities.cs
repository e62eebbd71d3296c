// Stand-in for the access-control host's SDK entities, kept in memory by the stand-in Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using Genetec.Sdk.Credentials;
using Genetec.Sdk.Entities.AccessControl;

namespace Genetec.Sdk.Entities
{
    public class Entity
    {
        internal Entity()
        {
        }

        public Guid Guid { get; internal set; }
        public string Name { get; set; }
        public EntityType EntityType { get; internal set; }
        public int? LogicalId { get; set; }
    }

    public class PartitionSupportEntity : Entity
    {
        internal PartitionSupportEntity()
        {
        }

        public List<Guid> Partitions { get; } = new List<Guid>();

        public void InsertIntoPartition(Guid partitionGuid)
        {
            Partitions.Add(partitionGuid);
        }
    }

    public class Cardholder : PartitionSupportEntity
    {
        internal Cardholder()
        {
        }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public CardholderAccessStatus AccessStatus { get; } = new CardholderAccessStatus();
        public CredentialCollection Credentials { get; } = new CredentialCollection();
    }

    /// <summary>
    /// The Guids of the credentials linked to a cardholder.
    /// </summary>
    public class CredentialCollection : IEnumerable<Guid>
    {
        private readonly List<Guid> credentials = new List<Guid>();

        public void Add(Credential credential)
        {
            credentials.Add(credential.Guid);
        }

        public IEnumerator<Guid> GetEnumerator() => credentials.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Credential : PartitionSupportEntity
    {
        internal Credential()
        {
        }

        public CredentialFormat Format { get; set; }
        public Guid BadgeTemplate { get; set; }
    }

    public class Partition : Entity
    {
        internal Partition()
        {
        }

        internal HashSet<Guid> UserAccess { get; } = new HashSet<Guid>();

        public void AddUserAccess(Guid userGuid)
        {
            UserAccess.Add(userGuid);
        }
    }

    public class User : Entity
    {
        internal User()
        {
        }

        public bool IsAdministrator { get; set; }
    }
}

namespace Genetec.Sdk.Entities.AccessControl
{
    public enum ExpirationType
    {
        NeverExpires,
        ExpiresOnAbsoluteDate,
        ExpiresAfterFirstUseWithin,
        ExpiresWhenNotUsedWithin
    }

    public class AccessStatus
    {
        public ExpirationType ExpirationType { get; set; }
        public DateTime ExpirationDate { get; set; }
        public int ExpirationDuration { get; set; }
    }

    public class CardholderAccessStatus : AccessStatus
    {
        public CardholderState State { get; set; }
    }
}
