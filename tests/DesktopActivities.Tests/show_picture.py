# Shows a PNG at a given place on the X screen and prints where it is clicked (apt: python3-tk).
# Usage: show_picture.py PNG X Y
import sys, tkinter

root = tkinter.Tk()
root.overrideredirect(True)
root.geometry(f"+{sys.argv[2]}+{sys.argv[3]}")
picture = tkinter.PhotoImage(file=sys.argv[1])
label = tkinter.Label(root, image=picture, borderwidth=0, highlightthickness=0)
label.pack()
label.bind("<Button-1>", lambda e: print(f"click {e.x} {e.y}", flush=True))
root.update()
print("shown", flush=True)
root.mainloop()
