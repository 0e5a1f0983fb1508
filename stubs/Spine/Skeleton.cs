// Stands in for the Spine runtime's skeleton model: skeleton data, skeleton, slots and attachments.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Spine {
  public class ExposedList<T> : IEnumerable<T> {
    readonly List<T> items = new List<T>();

    internal void Add(T item) { items.Add(item); }
    public void Clear(bool clearArray = true) { items.Clear(); }
    public void AddRange(ExposedList<T> list) { items.AddRange(list.items); }
    internal int Count { get { return items.Count; } }

    public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }

  public class Attachment {
    public string Name { get; }
    // What draws it: the atlas region's page material.
    public object RendererObject { get; set; }
    public Attachment(string name) { Name = name; }
  }

  // `attachment` is what a slot shows in the setup pose.
  public class SlotData {
    public string Name { get; }
    internal readonly Attachment attachment;

    public SlotData(string name, Attachment attachment) { Name = name; this.attachment = attachment; }
  }

  public class SkeletonData {
    internal readonly SlotData[] slots;
    public SkeletonData(params SlotData[] slots) { this.slots = slots; }
  }

  // The runtime builds into the game's assembly there, so its internal fields are public here.
  public class Slot {
    public SlotData data;
    public Attachment attachment;
    public Color dark { get; private set; } = Color.white;
    public Color light { get; private set; } = Color.white;

    internal Slot(SlotData data) { this.data = data; attachment = data.attachment; }

    public SlotData Data { get { return data; } }
    public Attachment Attachment { get { return attachment; } set { attachment = value; } }

    // Two-colour tint: `light` multiplies the light parts, `dark` colours the dark parts.
    public void Set2Colors(Color dark, Color light) { (this.dark, this.light) = (dark, light); }
  }

  // A new skeleton is in the setup pose: every slot shows its setup attachment, untinted.
  public class Skeleton {
    public SkeletonData data;
    public ExposedList<Slot> Slots { get; } = new ExposedList<Slot>();

    public Skeleton(SkeletonData data) {
      this.data = data;
      foreach (var sd in data.slots) Slots.Add(new Slot(sd));
    }
  }
}
