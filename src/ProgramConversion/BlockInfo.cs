/*
 * Holds the layout of one imported block element: its ID, parsed bounds and absolute in and out
 * hotspots, with links to successor, paired and redirect blocks. The constructor reads the Id and
 * Bounds attributes, makes the relative hotspots absolute and prints a drawing command and debug
 * coordinates to the console. SetInputsFrom copies another block's input hotspot, and
 * SetOriginFromAdjustingSize takes another block's origin and grows the size to compensate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Xml.Linq;
using System.Xml.Serialization;

using BlockDefs;
using Persistence;
using Utils;

namespace ProgramConversion {
    internal class BlockInfo {
      public readonly XElement node;
      public readonly String id;
      public readonly List<BlockInfo> successors = new List<BlockInfo>(1);
      public Bounds BlockBounds, Bounds;
      public IntPoint InHotspot;
      public IntPoint OutHotspot;
	  public BlockInfo pairedBlock;
      public BlockInfo redirectBlock;

      public BlockInfo(XElement node, Point relInHotspot, Point relOutHotspot) {
        this.node = node;
        this.id = (String)node.Attribute("Id");
        Bounds = ImportUtil.DoBounds((String)node.Attribute("Bounds"));
        this.BlockBounds = Bounds;
        Console.WriteLine("egd:filledRectangle(I, {" + Origin.x + "," + Origin.y + "}, {" + (Origin.x + this.Bounds.w) + "," + (Origin.y + this.Bounds.h) + "}, egd:color(blue)).");
        // The hotspots get their Y adjusted for the parent scope before they are added to the
        // origin, so InHotspot and OutHotspot end up absolute and rounded to whole coordinates.
        ImportUtil.                AdjustYCoordinateInParentScope(Bounds, ref relInHotspot);
        ImportUtil.                AdjustYCoordinateInParentScope(Bounds, ref relOutHotspot);
        InHotspot = (FloatOrigin + relInHotspot).Round();
        OutHotspot = (FloatOrigin + relOutHotspot).Round();
        Console.WriteLine("DB| Coordinates for block #" + id + ":");
        Console.WriteLine("DB|   origin: " + Origin);
        Console.WriteLine("DB|   input:  " + InHotspot);
        Console.WriteLine("DB|   output: " + OutHotspot);
      }

      public Point FloatOrigin { get { return Bounds.origin; } }
      public IntPoint Origin { get { return FloatOrigin.Round(); } }

      public void SetRedirect(BlockInfo other) {
        redirectBlock = other;
      }

      public void SetInputsFrom(BlockInfo org) {
        InHotspot = org.InHotspot;
        Console.WriteLine("DB| Updated coordinates for block #" + id + ":");
        Console.WriteLine("DB|   input:  " + InHotspot);
      }

      // Takes over the origin of the other block.
      // When the origin moves to the left or up, the size of the block is
      // correspondingly enlarged.
      public void SetOriginFromAdjustingSize(BlockInfo org) {
        // Example: origin (10,20) with size 50x30 taking origin (4,25) gives dx=-6 and dy=5, so
        // the width becomes 56 while the height stays 30; a move right or down never shrinks the
        // block.
        var dx = org.Bounds.origin.x - Bounds.origin.x;
        var dy = org.Bounds.origin.y - Bounds.origin.y;
        Bounds.origin = org.Bounds.origin;
        Bounds.w -= Math.Min(0, dx);
        Bounds.h -= Math.Min(0, dy);
      }
    }
}
