namespace galnolin.NBDocumentWrapper {
  /// <summary>
  /// The interface class for an interactive complex shape.
  /// </summary>
  public partial class IComplexShape : global::galnolin.NBDocumentWrapper.IAnnotation {
    /// <summary>
    /// The pointer is reinterpreted as the base annotation type with no check, so it must really
    /// address a native complex shape.
    /// </summary>
    public unsafe IComplexShape(global::NBDocumentWrapper.IComplexShape* native, global::System.Boolean ownNativeInstance) : base((global::NBDocumentWrapper.IAnnotation*)native, @ownNativeInstance)
    {
    }

    public unsafe IComplexShape(global::NBDocumentWrapper.IComplexShape * native) : base((global::NBDocumentWrapper.IAnnotation*)native)
    {
    }

    /// <summary>
    /// ToPointer performs no validation; a zero IntPtr yields a wrapper over a null pointer.
    /// </summary>
    static public unsafe IComplexShape __CreateInstance(global::System.IntPtr native, global::System.Boolean __ownsNativeInstance)
    {
      return new IComplexShape((global::NBDocumentWrapper.IComplexShape *) native.ToPointer(), __ownsNativeInstance);
    }

    static public unsafe IComplexShape __CreateInstance(global::System.IntPtr native)
    {
      return new IComplexShape((global::NBDocumentWrapper.IComplexShape *) native.ToPointer());
    }
    /// <summary>
    /// This attribute lets the method catch corrupted-state exceptions raised while native memory
    /// is released.
    /// </summary>
    [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose(global::System.Boolean A_0) {
      if(A_0)
      {
        try
        {
          // On explicit disposal the two-letter cleanup runs first; the finally block still passes
          // disposal to the base class if that call throws.
          iag();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
            // Finalizer path: the two-letter cleanup is skipped and only the base class is told
            // disposal is not explicit.
            base.Dispose(false);
        }
    }
  }

  /// <summary>
  /// The interface class for a group of annotations.
  /// </summary>
  public partial class IGroup : global::galnolin.NBDocumentWrapper.IAnnotation {
    /// <summary>
    /// The pointer is reinterpreted as the base annotation type with no check, so it must really
    /// address a native group.
    /// </summary>
    public unsafe IGroup(global::NBDocumentWrapper.IGroup* native, global::System.Boolean ownNativeInstance) : base((global::NBDocumentWrapper.IAnnotation*)native, @ownNativeInstance)
    {
    }

    public unsafe IGroup(global::NBDocumentWrapper.IGroup * native) : base((global::NBDocumentWrapper.IAnnotation*)native)
    {
    }

    static public unsafe IGroup __CreateInstance(global::System.IntPtr native, global::System.Boolean __ownsNativeInstance)
    {
      return new IGroup((global::NBDocumentWrapper.IGroup *) native.ToPointer(), __ownsNativeInstance);
    }

    static public unsafe IGroup __CreateInstance(global::System.IntPtr native)
    {
      return new IGroup((global::NBDocumentWrapper.IGroup *) native.ToPointer());
    }
    [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose(global::System.Boolean A_0) {
      if(A_0)
      {
        try
        {
          ial();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
            base.Dispose(false);
        }
    }
  }

}
