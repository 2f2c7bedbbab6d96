namespace System.Qizx.Util.Basic
{
    /// <summary> This interface support is not definitive, no event filters.</summary>
    public interface ProgressHandler
	{
		void  progressDone(double done);
	}
	
   /// <summary> Supports computation of refined progress indicator on tasks.</summary>
	
	public class TaskProgress
	{
		/// <summary> a task</summary>
        public string name;
		/// <summary> its parent</summary>
		public TaskProgress parent;
		/// <summary> the share of this task relatively to parent </summary>
		public double share;
		/// <summary> how much done, relatively to the share range 0..share</summary>
		public double done;
		/// <summary> notion of size</summary>
		public double size;
		
		/// <summary>  is notified when done changes</summary>
		protected internal ProgressHandler handler;
		
		
		
		public TaskProgress(string name, TaskProgress parent):this(name, parent, 1)
		{
		}
		
		public TaskProgress(string name, TaskProgress parent, double share)
		{
			this.name = name;
			this.parent = parent;
			this.share = share;
		}
		
		/// <summary>  Computes "everything" done taking into account all this task's hierarchy,
		/// and updates the warned progress handler
		/// </summary>
		/// <param name="done">done for this task, within 0..1
		/// </param>
		/// <returns> the total done
		/// </returns>
		public virtual double globalDone(double done)
		{
			double gdone = done * this.share;
			for (TaskProgress p = this.parent; p != null; p = p.parent)
			{
				if (p.handler != null)
					p.handler.progressDone(gdone + p.done);
				gdone *= p.share;
			}
			return gdone;
		}
		
		/// <summary> This task is done: all the chain of parents is updated</summary>
		public virtual void  complete()
		{
			
			double localDone = share;
			for (TaskProgress t = parent; t != null; t = t.parent)
			{
				t.done += localDone;
				localDone *= t.share;
			}
		}
		public virtual ProgressHandler ProgressHandler { set { handler = value; } }		
	}
}
