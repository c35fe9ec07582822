-- The lobby's Lua main. CLuaLoader runs awake and start once, update every frame, ondestroy at the end.
local frames = 0

function awake()
    print("Main.lua awake, resources " .. CS.ResourcesManager.instance.m_Version)
end

function start()
    print("Main.lua start")
end

function update()
    frames = frames + 1
end

function ondestroy()
    print("Main.lua ondestroy after " .. frames .. " frames")
end
