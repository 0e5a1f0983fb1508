// Stands in for the TypeSafe plugin: the layer and scene types of its generated SR* classes.
namespace TypeSafe {
  public sealed class Layer {
    public string name { get; }
    public int index { get; }
    public Layer(string name, int index) { this.name = name; this.index = index; }
    public static implicit operator int(Layer layer) { return layer.index; }
  }

  public sealed class Scene {
    public string name { get; }
    public int index { get; }
    public Scene(string name, int index) { this.name = name; this.index = index; }
  }
}
