/*
 * A tree node for threading messages. A container may hold a message or be an empty placeholder
 * that links its descendants. CleanNull moves a container that holds a message under its nearest
 * ancestor that also holds one, or detaches it when there is none. getMessageThread then copies
 * the tree onto the MessageItems themselves.
 */
using System.Collections;
using System.Collections.Generic;
using MyOE.UI.Controls;

namespace MyOE.Data.Messages
{
	public class MessageContainer
	{
		/// <summary>
		/// When false, the child's message is still marked displayed but is not attached to its
		/// parent's message.
		/// </summary>
		public bool valid = true;
		public MessageItem message;
		public MessageContainer parent;
		public ArrayList children;

		/// <summary>
		/// A child that already has a parent is ignored. The synchronized children list is created
		/// on first use.
		/// </summary>
		public void AddChild(MessageContainer child) {			
			if (child.parent == null) {
				if (children == null) {
					children = ArrayList.Synchronized(new ArrayList());
				}
				children.Add(child);
				child.parent = this;
			}
		}

		/// <summary>
		/// Marks each message it reaches as displayed, then attaches the valid children's messages
		/// under this one, depth first.
		/// </summary>
		public MessageItem getMessageThread() {
			if (message == null) {
				return null;
			}
			message.bDisplayed = true;
			if (children == null) {
				return message;
			}
			MessageItem tmp;
			foreach(MessageContainer child in children) {
				tmp = child.getMessageThread();
				if (child.valid && tmp != null) {
					message.AddChild(tmp);
				}
			}            
			return message;
		}
		
		/// <summary>
		/// For example, in A(message) &gt; B(empty) &gt; C(message), C is removed from B and added
		/// under A. With no ancestor holding a message, C is detached and becomes a root.
		/// </summary>
		public void CleanNull() {
			if (message != null) {
				MessageContainer t = firstValidParent();
				if (t == null) {
					if (parent != null) {
						parent.children.Remove(this);
					}
					parent = null;
				} else {
					if (t != parent) {
						if (parent != null) {
							parent.children.Remove(this);
						}
						parent = null;
						t.AddChild(this);
					}
				}
			}
		}
        
		/// <summary>
		/// Returns this container if it holds a message, otherwise the first ancestor up the chain
		/// that holds one, or null.
		/// </summary>
		MessageContainer ValidParent() {
			if (message != null) {
				return this;
			}
			if (parent == null) {
				return null;
			}
			return parent.ValidParent();
		}
		
		MessageContainer firstValidParent() {
			if (parent == null) {
				return null;
			}
			return parent.ValidParent();
		}
    }
}
