/*
 * Attribute that attaches one public Menu string to its target.
 */
using System;

namespace Framework.FSM
{
	public class CreateNodeAttribute : Attribute
	{
		public string Menu;
	}
}
