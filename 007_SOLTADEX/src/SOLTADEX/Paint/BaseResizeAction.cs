/*
 * Base class that stores the cursor, view ID and target view for resize actions and exposes them
 * as plain read-write properties.
 */
namespace SOLTADEX.Paint
{
   using SOLTADEX.Passive;
   
   using System;
   
   
   [Serializable()]
   public abstract class BaseResizeAction : IResizeAction
   {
      /// <summary>
      /// Excluded from serialization, so it is null after deserialization until set again.
      /// </summary>
      [NonSerialized()]
      private SoltadexCursor cursor;
      
      /// <summary>
      /// The only field serialized with the action.
      /// </summary>
      private string viewID;
      
      /// <summary>
      /// Also not serialized, so it must be reassigned after deserialization.
      /// </summary>
      [NonSerialized()]
      private IView target;
      
      [Annotations.GuardedMember()]
      public SoltadexCursor Cursor
      {
         get
         {
            return this.cursor;
         }
         set
         {
            this.cursor = value;
         }
      }
      
      public string ViewID
      {
         get
         {
            return this.viewID;
         }
         set
         {
            this.viewID = value;
         }
      }
      
      [Annotations.GuardedMember()]
      public IView Target
      {
         get
         {
            return this.target;
         }
         set
         {
            this.target = value;
         }
      }
   }
}
