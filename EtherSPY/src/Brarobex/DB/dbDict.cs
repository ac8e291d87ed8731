/*
 * Keeps a named tree of items. A dbDict holds the list of id/name pairs and a flat registry of
 * items. dbSet nodes hold their children both by position and by name. Each dbSet takes its id
 * from the dictionary by name and registers itself there when built. PostSeq bumps an item's
 * sequence and walks up the parent chain, and DepthFirst walks a subtree calling a delegate on
 * each node.
 */
using System;
using System.Collections;

namespace Brarobex.DB {
	#region DB Dictionary
	internal struct dbEnum {
		public dbEnum ( byte id , string name ) {
			this.id = id;
			this.name = name;
		}
		public int id;
		public string name;
	}
	#endregion

	#region DB Structure

	public class dbDict : IEnumerable {
		private System.Collections.ArrayList enums =
			new System.Collections.ArrayList( );
		private System.Collections.Specialized.ListDictionary namedEnums =
			new System.Collections.Specialized.ListDictionary( );
		private System.Collections.ArrayList members =
			new System.Collections.ArrayList( );
		private System.Collections.Specialized.ListDictionary namedMembers =
			new System.Collections.Specialized.ListDictionary( );
		private dbSet root;
		private string name = "undefined";
		public dbDict ( ICollection items ) {
			enums.AddRange( items );
			// Duplicate names keep every list entry, but the name lookup keeps only the last one.
			foreach ( dbEnum d in items )
				namedEnums[ d.name ] = d;
		}
		public void Init ( dbSet root ) {
			System.Console.WriteLine( "dbname: " + name );
			foreach ( dbEnum d in enums )
				System.Console.WriteLine( d.id + ": " + d.name );
			// members is indexed by the order of Add calls, so each enum id must equal the
			// position at which its item was added, or the cast picks another item or the index
			// throws.
			foreach ( dbEnum d in enums ) {
				dbItem i = ( dbItem ) members[ d.id ];
				System.Console.WriteLine( i.GetType( ).Name + ": " + i.name + " = " + i.ToString( ) );
			}
			this.root = root;
		}
		public int Id ( string name ) {
			// An unknown name unboxes null into the struct and throws NullReferenceException.
			return ( ( dbEnum ) namedEnums[ name ] ).id;
		}
		public string Name ( int id ) {
			// Looks up by list position, not by the stored id field.
			return ( ( dbEnum ) enums[ id ] ).name;
		}

		public dbItem this[ string name ] {
			get {
				return ( dbItem ) namedMembers[ name ];
			}
			set {
				namedMembers[ name ] = value;
			}
		}
		public dbItem this[ int id ] {
			get {
				// Ids past the end give null; a negative id still throws.
				if ( id >= members.Count )
					return null;
				else
					return ( dbItem ) members[ id ];
			}
			set {
				members[ id ] = value;
			}
		}
		public void Add ( dbItem item ) {
			members.Add( item );
			// A second item with the same name replaces the earlier one in the name lookup but
			// stays in the list.
			namedMembers[ item.name ] = item;
		}
		public void Remove ( dbItem item ) {
			members.Remove( item );
			namedMembers.Remove( item.name );
		}

		public System.Collections.IEnumerator GetEnumerator ( ) {
			return members.GetEnumerator( );
		}
	}

	public abstract class dbItem : EventArgs {
		public dbItem parent { get; protected set; }
		public dbDict db;
		public int id { get; protected set; }
        private EventHandler valueChanged;
		public event EventHandler ValueChanged {
			add {
				valueChanged += value;
			}
			remove {
				valueChanged -= value;
			}
		}
		public Brarobex.SeqCounter.Seq seq { get; protected set; }
		public string name { get; protected set; }
		public abstract override string ToString ( );
		public void AddParent(dbItem parent) {
			this.parent = parent;
		}
		public void PostSeq() {
			// The Seq increment operator changes this Seq in place, wraps at 128 and draws a new
			// random byte.
			seq++;
			// Recursing before raising the event means the root's handlers run first and this
			// item's run last.
			if ( parent != null )
				parent.PostSeq( );
			if ( valueChanged != null )
				valueChanged( this , null );
		}
		public string detail { get { return name + "(" + seq + ")"; } } 
		public void DepthFirst ( object o , SearchEnum e , ItemDeligate fn , int index ) {
			if ( e == SearchEnum.PreOrder )
				o = fn( o , this , index );

			// The test uses the full type name, so any type whose name contains dbSet takes this
			// branch and is cast.
			if ( this.GetType( ).ToString( ).Contains( "dbSet" ) ) {
				int searchParentIndex = index;
				index = 0;
				// Children get indexes 0, 1, 2… in member order; each child receives the current
				// o, but its result is not passed on.
				foreach ( dbItem i in ( dbSet ) this )
					i.DepthFirst( o , e , fn , index++ );
				index = searchParentIndex;
				if ( e == SearchEnum.InOrder )
					o = fn( o , this , index );
			}
			else if ( this.GetType( ).ToString( ).Contains( "dbValue" ) && e == SearchEnum.InOrder ) {
				o = fn( o , this , index );
			}

			if ( e == SearchEnum.PostOrder )
				o = fn( o , this , index );
		}
		public void BreadthFirst ( object o , ItemDeligate fn ) {

		}
		protected dbItem ( ) {
		}
	}

	public class dbSet : dbItem, IEnumerable {

		private System.Collections.ArrayList members =
			new System.Collections.ArrayList( );
		private System.Collections.Specialized.ListDictionary namedMembers =
			new System.Collections.Specialized.ListDictionary( );

		public dbSet ( dbDict db , string name , dbSet parent ) {
			seq = new Brarobex.SeqCounter.Seq( 0 , 0 );
			this.parent = parent;
			this.name = name;
			this.id = db.Id( name );
			this.db = db;
			db.Add( this );
		}
		/// <summary>
		/// Unlike the other constructor, this one needs a non-null parent, since it calls
		/// parent.Add.
		/// </summary>
		public dbSet ( dbDict db , string name , dbSet parent , ICollection items ) {
			seq = new Brarobex.SeqCounter.Seq( 0 , 0 );
			this.name = name;
			this.id = db.Id( name );
			parent.Add( this );
			this.parent = parent;
			db.Add( this );
			this.db = db;
			members.AddRange( items );
			// Each item gets this set as parent, so PostSeq on a child reaches this set.
			foreach ( dbItem d in items ) {
                d.AddParent(this);
				namedMembers[ d.name ] = d;
			}
		}

		public dbItem this[ string name ] {
			get {
				return ( dbItem ) namedMembers[ name ];
			}
			set {
				namedMembers[ name ] = value;
			}
		}
		public dbItem this[ int id ] {
			get {
				return ( dbItem ) members[ id ];
			}
			set {
				members[ id ] = value;
			}
		}
		public void Add ( dbItem item ) {
			members.Add( item );
			namedMembers[ item.name ] = item;
		}
		public void Remove ( dbItem item ) {
			members.Remove( item );
			namedMembers.Remove( item.name );
		}
		public int Count { get { return members.Count; } }

		public override string ToString ( ) {
			System.Text.StringBuilder s = new System.Text.StringBuilder( "{" );
			foreach ( dbItem i in members )
				s.Append( i.name + "," );
			// Overwrites the trailing comma; for members a and b, "{a,b," becomes "{a,b}".
			s[ s.Length - 1 ] = '}';
			return s.ToString( );
		}
		public System.Collections.IEnumerator GetEnumerator ( ) {
			return members.GetEnumerator( );
		}

	}
	#endregion
}
