/*
 * Builds the Wire elements that join terminals of exported blocks and records their routes.
 * CreateWire keeps one Wire per source connector in a static cache, so a second connection from
 * the same connector object adds a destination to the existing wire instead of making a new
 * element. The cache lasts until ClearWireCache is called. Each connector's InternalConnect
 * returns the terminal reference the wire stores, and SubConnector also writes the wire ID back
 * into its terminal node. A Wire either writes direct Joints or merges routes into a WireRouteNode
 * tree, which PrintTree turns into Joints text made of h/v segments, N terminals and B branch
 * markers.
 */
using System;
using System.Xml;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace ProgramConversion
{

public abstract class Connector
{
	static readonly Namespaces NS = new NamespacesTablet();
	/// <summary>
	/// Keyed by connector reference, since no connector type overrides Equals, so two
	/// SimpleConnectors with equal IDs still get separate wires.
	/// </summary>
	static Dictionary<Connector, Wire> wireCache = new Dictionary<Connector, Wire>();

	public static void ClearWireCache()
	{
		wireCache.Clear();
	}

	public static Wire Connect(Connector src, Connector dst, XmlElement scopeElement, EV3PProgram program)
	{
		Wire wire = CreateWire(src, dst, program);
		// A cached wire's element is appended again on each call, and AppendChild moves a node
		// that is already in a tree rather than copying it.
		scopeElement.AppendChild(wire.WireElement);
		return wire;
	}

	public static Wire CreateWire(Connector src, Connector dst, EV3PProgram program)
	{
		string nsWithPrefix;
		if (program is EV3PTabletProgram) {
			nsWithPrefix = NS.PF_NS;
		} else {
			nsWithPrefix = NS.D_VIRT_NS;
		}
		Wire wire = null;
		// A cache hit means this source already has a wire, so only the destination side is
		// connected below.
		if (wireCache.ContainsKey(src))
			wire = wireCache[src];
		if (wire == null) {
			XmlElement wireElement = program.CreateElement("Wire", nsWithPrefix);
			string wireID = program.AssignID(wireElement);
			// The source connects first, then the destination; both get the same wireID for any
			// reverse pointer they record.
			string srcID = src.InternalConnect(dst, wireID);
			string destID = dst.InternalConnect(src, wireID);
			wire = new Wire(wireElement, wireID, srcID, src.BlockID, destID, dst.BlockID);
			wireCache[src] = wire;
		} else {
			string destID = dst.InternalConnect(src, wire.id);
			wire.AddDest(destID, dst.BlockID);
		}
		return wire;
	}

	/// <summary>
	/// Passes destID where a wire ID normally goes, so a SubConnector records destID in its
	/// Terminals attribute; the returned reference is discarded.
	/// </summary>
	public static void ConnectToElement(Connector src, string destID)
	{
		src.InternalConnect(null, destID);
	}

	protected abstract string InternalConnect(Connector other, string wireID);

	public abstract string BlockID { get; }
}

class SimpleConnector : Connector
{
	public readonly string ComponentID;
	public readonly string TerminalID;

	public SimpleConnector(string componentID, string terminalID)
	{
		ComponentID = componentID;
		TerminalID = terminalID;
	}

	public override string BlockID
	{
		get { return ComponentID; }
	}

	protected override string InternalConnect(Connector other, string wireID)
	{
		// Reference format is "component:terminal", with no side effects.
		return ComponentID + ":" + TerminalID;
	}
}

public class SubConnector : Connector
{
	private readonly string parentID;
	private readonly string terminalID;
	private readonly XmlElement terminalNode;
	private bool connected;

	public SubConnector(string parentID, string terminalID, XmlElement terminalNode, string blockID=null)
	{
		this.parentID = parentID;
		this.terminalID = terminalID;
		this.terminalNode = terminalNode;
		terminalNode.SetAttribute("Terminals", parentID);
	}

	public override string BlockID
	{
		get { return parentID; }
	}

	protected override string InternalConnect(Connector other, string wireID)
	{
		AddReversePointer(wireID);
		// Reference order here is "terminal:parent", the reverse of SimpleConnector.
		return terminalID + ":" + parentID;
	}

	public void AddReversePointer(string refID)
	{
		// The attribute starts as parentID; the first pointer is joined with "=" and later ones
		// with ", ", so parent "n5" with w1 then w2 gives "n5=w1, w2".
		string terminals = terminalNode.GetAttribute("Terminals");
		if (connected)
			terminals += ", ";
		else {
			terminals += "=";
			connected = true;
		}
		terminals += refID;
		terminalNode.SetAttribute("Terminals", terminals);
	}
}

class WireRouteNode
{
	public Vector2 pos;
	public WireRouteNode parent;
	public List<WireRouteNode> nextNodes;

	public string terminalID;

	public WireRouteNode(Vector2 pos)
	{
		this.parent = null;
		this.pos = pos;
		nextNodes = new List<WireRouteNode>(4);
	}

	/// <summary>
	/// Compares positions approximately; this does not override object.Equals, so the dictionaries
	/// below still key nodes by reference.
	/// </summary>
	public bool Equals(WireRouteNode other)
	{
		return Mathf.Approximately(pos.x, other.pos.x) && Mathf.Approximately(pos.y, other.pos.y);
	}

	public void AddNext(WireRouteNode other)
	{
		// Moving a node detaches it from its old parent first, so each node has exactly one
		// parent.
		if (other.parent != null)
			other.parent.nextNodes.Remove(other);
		other.parent = this;
		nextNodes.Add(other);
	}

	/// <summary>
	/// Signed segment length from the parent: the x difference when the segment is horizontal,
	/// otherwise the y difference; parent (0,0) and pos (0,-20) gives -20.
	/// </summary>
	public float dist
	{
		get
		{
			if (parent == null)
				return 0;
			Vector2 diff = pos - parent.pos;
			if (Mathf.Approximately(diff.y, 0)) {
				return diff.x;
			} else {
				return diff.y;
			}
		}
	}

	/// <summary>
	/// True when both segments lie on the same axis and point the same way: (10,0) and (25,0)
	/// match, (10,0) and (-5,0) do not. Both nodes need parents.
	/// </summary>
	public bool SameDirection(WireRouteNode other)
	{
		Vector2 diff0 = pos - parent.pos;
		Vector2 diff1 = other.pos - other.parent.pos;
		return !(
			(diff0.x == 0 && diff1.x != 0)
			|| (diff0.y == 0 && diff1.y != 0)
			|| ((diff0.x == 0 && (diff0.y < 0) != (diff1.y < 0)))
			|| ((diff0.y == 0 && (diff0.x < 0) != (diff1.x < 0)))
		);
	}

	private void SplitBranchWithOther(WireRouteNode other)
	{
		// The shorter segment becomes the shared trunk: if this one is longer, other is put
		// between parent and this, otherwise other hangs off this.
		if (Mathf.Abs(dist) > Mathf.Abs(other.dist)) {
			parent.AddNext(other);
			other.AddNext(this);
		} else {
			AddNext(other);
		}
	}

	public void AddPathFrom(WireRouteNode other) {
		foreach (WireRouteNode child in nextNodes) {
			if (child.Equals(other)) {
				// A child at the same point is shared, so merging continues one level down with
				// other's first successor.
				child.AddPathFrom(other.nextNodes[0]);
				return;
			}
			if (child.SameDirection(other)) {
				child.SplitBranchWithOther(other);
				return; 
			}
		}
		AddNext(other);
	}

	/// <summary>
	/// Print state is static and is reset at the start of every PrintTree call.
	/// </summary>
	private static int branchCounter = 0;
	private static Dictionary<WireRouteNode, int> printIDs = new Dictionary<WireRouteNode, int>();
	private static Queue<WireRouteNode> printQueue = new Queue<WireRouteNode>();

	public string PrintTree()
	{
		StringBuilder sb = new StringBuilder();
		// The root is never printed; its children are numbered from 0, and branch 0 gets no B
		// prefix.
		branchCounter = 0;
		printIDs.Clear();
		printQueue.Clear();
		foreach (var child in nextNodes) {
			printIDs[child] = branchCounter++;
			printQueue.Enqueue(child);
		}
		while (printQueue.Count > 0) {
			var entryNode = printQueue.Dequeue();
			entryNode.PrintSingleBranch(sb, printIDs[entryNode]);
		}
		return sb.ToString();
	}

	/// <summary>
	/// Follows first children only, and queues later children under a new branch number; root to a
	/// (h 10), a to b (v 20, X) and a to c (v -15, Y) prints "h(10) B(1) v(20) N(X) B(1) v(-15)
	/// N(Y)".
	/// </summary>
	private void PrintSingleBranch(StringBuilder sb, int branchID)
	{
		if (branchID != 0) {
			sb.Append(" B(");
			sb.Append(branchID);
			sb.Append(") ");
		}
		WireRouteNode node = this;
		while (node != null) {
			node.AppendSizeDescription(sb);
			if (node.terminalID != null) {
				sb.Append("N(");
				sb.Append(node.terminalID);
				sb.Append(")");
			}
			if (node.nextNodes.Count > 1) {
				sb.Append("B(");
				sb.Append(branchCounter);
				sb.Append(") ");
				for (int i = 1; i < node.nextNodes.Count; i++) {
					var child = node.nextNodes[i];
					printIDs[child] = branchCounter;
					printQueue.Enqueue(child);
				}
				branchCounter++;
			}
			node = node.nextNodes.Count > 0 ? node.nextNodes[0] : null;
		}
	}

	private void AppendSizeDescription(StringBuilder sb)
	{
		if (parent == null) return;
		Vector2 diff = pos - parent.pos;
		if (Mathf.Approximately(diff.y, 0)) {
			sb.Append("h(");
			sb.Append(diff.x);
			sb.Append(") ");
		} else {
			sb.Append("v(");
			sb.Append(diff.y);
			sb.Append(") ");
		}
	}
}

public class Wire
{
	private readonly XmlElement wireElement;
	private readonly string srcID;
	/// <summary>
	/// destIDs and DestBlockIDs are parallel lists, and both are appended together in AddDest.
	/// </summary>
	public readonly List<string> destIDs;
	public readonly string id, SrcBlockID;
	public readonly List<string> DestBlockIDs;
	private WireRouteNode wireRouteRootNode;

	public Wire(XmlElement wireElement, string wireID, string srcID, string srcBlockID, string destID, string destBlockID)
	{
		this.id = wireID;
		this.wireElement = wireElement;
		this.srcID = srcID;
		this.destIDs = new List<string>();
		this.destIDs.Add(destID);
		this.SrcBlockID = srcBlockID;
		this.DestBlockIDs = new List<string>();
		this.DestBlockIDs.Add(destBlockID);
	}

	public XmlElement WireElement
	{
		get { return wireElement; }
	}

	internal void AddDest(string destID, string destBlockID)
	{
		destIDs.Add(destID);
		DestBlockIDs.Add(destBlockID);
	}

	internal Wire MakeInvisible()
	{
		wireElement.SetAttribute("Facade", "WireInvisibleFacade");
		wireElement.SetAttribute("Visible", "False");
		return this;
	}

	internal void WireDirectly()
	{
		// Only the source and the first destination are written.
		wireElement.SetAttribute("Joints", "N(" + srcID + ") N(" + destIDs[0] + ")");
	}

	internal void WireRoutedToTarget(IEnumerable<Vector2> route, string destBlockID)
	{
		IEnumerator<Vector2> enumerator = route.GetEnumerator();
		// The first route point becomes the root; the last node is tagged with destBlockID.
		enumerator.MoveNext();
		var lastNode = new WireRouteNode(enumerator.Current);
		var thisWireRootNode = lastNode;
		while (enumerator.MoveNext()) {
			var newNode = new WireRouteNode(enumerator.Current);
			lastNode.AddNext(newNode);
			lastNode = newNode;
		}
		lastNode.terminalID = destBlockID;
		if (wireRouteRootNode == null) {
			wireRouteRootNode = thisWireRootNode;
		} else if (thisWireRootNode.nextNodes.Count > 0) {
			wireRouteRootNode.AddPathFrom(thisWireRootNode.nextNodes[0]);
		}
		SetJointsAttribute();
	}

	private void SetJointsAttribute()
	{
		// Joints is rewritten in full after every route, so it always reflects the whole merged
		// tree.
		wireElement.SetAttribute("Joints", "N(" + srcID + ") " + wireRouteRootNode.PrintTree());
	}

	internal void WireWithin(IWiringScope wiringScope)
	{
		wiringScope.AddWire(this);
	}
}

public class WiringBlockInfo
{
	public readonly string ID;
	public readonly Rect Rect;
	public readonly float WireY;

	public WiringBlockInfo(string id, float x0, float y0, float w, float h, float wireY)
	{
		ID = id;
		Rect = new Rect(x0, y0, w, h);
		WireY = wireY;
	}
}

}
