// Stand-in for Revit's RevitAPI.dll: MEP connectors. A connector's geometry is derived from its owner
// (family instance transform + family connector template, or the end of a cable tray) and its links form a
// symmetric graph kept by the document. Written for this project from its callers; not Autodesk code.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.StandIn;

namespace Autodesk.Revit.DB
{
    /// <summary>Flag-like connector kinds.</summary>
    public enum ConnectorType
    {
        End = 1,
        Curve = 2,
    }

    /// <summary>
    /// A connector of an element. Origin and CoordinateSystem (BasisZ = outward direction) are computed from
    /// the owner on every read, so they follow moves, rotations, mirrors and type changes.
    /// ConnectTo/DisconnectFrom keep a symmetric graph: connecting an already connected pair and
    /// disconnecting a pair that is not connected are no-ops; connecting a connector to itself or to another
    /// connector of the same element throws ArgumentException. Deleting an element removes its links.
    /// </summary>
    public class Connector
    {
        internal Connector(Element owner, int id, string description, ConnectorTemplate template)
        {
            Owner = owner;
            Id = id;
            Description = description ?? string.Empty;
            Template = template;
        }

        /// <summary>Per-owner index (family connectors: the template's Id; MEP curves: 0 = start, 1 = end).</summary>
        public int Id { get; }

        public Element Owner { get; }

        /// <summary>The stand-in's connectors are all End connectors.</summary>
        public ConnectorType ConnectorType => ConnectorType.End;

        /// <summary>Family-authored label, e.g. "1", "2".</summary>
        public string Description { get; }

        /// <summary>The stand-in's connectors are never utility connectors.</summary>
        public bool Utility => false;

        public XYZ Origin => Owner.GetConnectorFrame(this).Origin;

        public Transform CoordinateSystem => Owner.GetConnectorFrame(this);

        public bool IsConnected => Graph.IsConnected(this);

        /// <summary>The connectors linked to this one.</summary>
        public ConnectorSet AllRefs => new ConnectorSet(Graph.LinksOf(this));

        public bool IsConnectedTo(Connector connector)
        {
            return connector != null && Graph.AreConnected(this, connector);
        }

        public void ConnectTo(Connector connector)
        {
            if (connector == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(connector));
            }
            if (ReferenceEquals(connector, this) || ReferenceEquals(connector.Owner, Owner))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("A connector cannot be connected to itself or to its own element.", nameof(connector));
            }
            if (!ReferenceEquals(connector.Owner.Document, Owner.Document))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The connectors belong to different documents.", nameof(connector));
            }
            Owner.Document.EnsureModifiable();
            Graph.Connect(this, connector);
        }

        public void DisconnectFrom(Connector connector)
        {
            if (connector == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(connector));
            }
            Owner.Document.EnsureModifiable();
            Graph.Disconnect(this, connector);
        }

        /// <summary>Family connector info; null for the connectors of MEP curves.</summary>
        public MEPConnectorInfo GetMEPConnectorInfo()
        {
            return Template == null ? null : new MEPConnectorInfo(this);
        }

        internal ConnectorTemplate Template { get; }

        private ConnectionGraph Graph => Owner.Document.Connections;
    }

    public class MEPConnectorInfo
    {
        private readonly Connector connector;

        internal MEPConnectorInfo(Connector connector)
        {
            this.connector = connector;
        }

        /// <summary>The connector of the same element this one is linked to in the family (its template's LinkedId), or null.</summary>
        public Connector LinkedConnector => connector.Template.LinkedId is int id
            ? ((IConnectorOwner)connector.Owner).OwnedConnectors.FirstOrDefault(c => c.Id == id) : null;
    }

    /// <summary>Set of connectors (non-generic enumeration, like Revit's).</summary>
    public class ConnectorSet : IEnumerable
    {
        private readonly List<Connector> items;

        internal ConnectorSet(IEnumerable<Connector> connectors)
        {
            items = connectors.ToList();
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    /// <summary>The connectors of one element, ordered by Id.</summary>
    public class ConnectorManager
    {
        private readonly IConnectorOwner owner;

        private ConnectorManager(IConnectorOwner owner)
        {
            this.owner = owner;
        }

        public ConnectorSet Connectors => new ConnectorSet(owner.OwnedConnectors.OrderBy(c => c.Id));

        /// <summary>Manager of an element with connectors, or null when it has none.</summary>
        internal static ConnectorManager For(Element element)
        {
            if (element is IConnectorOwner owner && owner.OwnedConnectors.Any())
            {
                return new ConnectorManager(owner);
            }
            return null;
        }
    }

    internal interface IConnectorOwner
    {
        IEnumerable<Connector> OwnedConnectors { get; }
    }

    /// <summary>Symmetric connector links of one document.</summary>
    internal class ConnectionGraph
    {
        private Dictionary<Connector, List<Connector>> links = new Dictionary<Connector, List<Connector>>();

        public bool IsConnected(Connector connector)
        {
            return links.TryGetValue(connector, out List<Connector> list) && list.Count > 0;
        }

        public bool AreConnected(Connector a, Connector b)
        {
            return links.TryGetValue(a, out List<Connector> list) && list.Contains(b);
        }

        public IEnumerable<Connector> LinksOf(Connector connector)
        {
            return links.TryGetValue(connector, out List<Connector> list) ? list.ToList() : new List<Connector>();
        }

        public void Connect(Connector a, Connector b)
        {
            if (AreConnected(a, b))
            {
                return;
            }
            Add(a, b);
            Add(b, a);
        }

        public void Disconnect(Connector a, Connector b)
        {
            Remove(a, b);
            Remove(b, a);
        }

        /// <summary>Drops every link of the connector (its element was deleted or lost the connector).</summary>
        public void DisconnectAll(Connector connector)
        {
            foreach (Connector other in LinksOf(connector))
            {
                Disconnect(connector, other);
            }
            links.Remove(connector);
        }

        /// <summary>Moves the links of one connector object to another (type change keeps links by connector Id).</summary>
        public void Transfer(Connector from, Connector to)
        {
            foreach (Connector other in LinksOf(from))
            {
                Disconnect(from, other);
                Connect(to, other);
            }
        }

        public object Capture()
        {
            return links.ToDictionary(pair => pair.Key, pair => pair.Value.ToList());
        }

        public void Restore(object state)
        {
            links = ((Dictionary<Connector, List<Connector>>)state).ToDictionary(pair => pair.Key, pair => pair.Value.ToList());
        }

        private void Add(Connector from, Connector to)
        {
            if (!links.TryGetValue(from, out List<Connector> list))
            {
                list = new List<Connector>();
                links.Add(from, list);
            }
            list.Add(to);
        }

        private void Remove(Connector from, Connector to)
        {
            if (links.TryGetValue(from, out List<Connector> list))
            {
                list.Remove(to);
                if (list.Count == 0)
                {
                    links.Remove(from);
                }
            }
        }
    }
}
